using UnityEngine;

/// <summary>
/// Store review and native share, through the platform's social service.
/// </summary>
public static class SocialHandler
{
	public static void AskForReview()
	{
		PluginManager.social.RequestReview();
	}

	public static void ShareAndroid(Texture2D image)
	{
		PluginManager.social.Share(image);
	}
}
