/*
 * A GUI panel that ignores panel messages while open and broadcasts a transition flag when it
 * starts closing.
 */
using System.Collections;

public class TransitionGuiPanel : GummyGuiPanel
{
	/// <summary>
	/// Raises the will closed event.
	/// </summary>
	protected internal override void OnWillClosed ( string id ) {
		base.OnWillClosed ( id );

		Hashtable messagesForOpenPanel = new Hashtable ( );
		messagesForOpenPanel.Add ( "isTransition", true );
		ALLETOR.Messenger.Messenger.Instance.SendDefaultMessage ( "GUIPanelMessage", messagesForOpenPanel );
	}

	protected internal override void OnOpened ( System.Collections.Generic.Dictionary<object, object> messages ) {
		// Set before the base call, so it is already off when the base open logic runs.
		this.shouldReceiveMessages = false;
		base.OnOpened ( messages );
	}
}
