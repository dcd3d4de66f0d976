using UnityEngine;
using UnityEngine.UI;

public class CharacterDoubleAnimation : MonoBehaviour {

    public float speed;
    float value;

    Material mat;

    /// <summary>
    /// Material must use a shader with a float _State property.
    /// </summary>
    void Awake()
    {
        // Each image animates its own copy, so images that share a material keep their own state.
        mat = Instantiate(GetComponent<Image>().material);
        GetComponent<Image>().material = mat;
    }

    void OnDestroy()
    {
        Destroy(mat);
    }

    void Update()
    {
        value += Time.deltaTime * speed;
        // _State cycles from 0 up to 1.5, then jumps back to 0.
        if (value >= 1.5f)
        {
            value = 0f;
        }
        mat.SetFloat("_State", value);
    }
}
