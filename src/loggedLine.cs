using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

/// <summary>
/// One line of the run-time log. A click moves the camera to the cell the line was logged with.
/// </summary>
public class loggedLine : MonoBehaviour, IPointerClickHandler {

	public Text txt;

	public void OnPointerClick(PointerEventData eventData) {
		runTimeLog.self.focus(runTimeLog.lines.IndexOf(this));
	}
}
