/*
 * Keeps an on-screen message log made of pooled line objects kept in static parallel lists.
 * shownLines is the next slot to write: log fills that slot, creating a new line only when every
 * pooled line is in use, and clear empties the text without destroying the objects. Each line can
 * store a cell cord, and focus jumps the camera there.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class runTimeLog : MonoBehaviour 
{
	public Text txt;
	public RectTransform content;
	public Scrollbar scroll;
	public GameObject linePrefab;
	public static runTimeLog self;
	public Transform origin;
	public GameObject smallLog;
	public GameObject largeLog;
	public GameObject fullLog;

	/// <summary>
	/// lines and lineCord share one index. Being static, they outlive the component, so Awake
	/// destroys the leftover objects.
	/// </summary>
	public static List<loggedLine> lines = new List<loggedLine>();
	public static List<cord> lineCord = new List<cord>();
	private static int shownLines = 0;
	private float height = 20;

	void Awake() 
	{
		self = this;
		for (int q = 0; q < lines.Count; q++)
		{
			if (lines[q] != null)
				Destroy(lines[q].gameObject);
		}
		shownLines = 0;
		lines.Clear();
		lineCord.Clear();
	}

	void alignLogs()
	{
		scroll.value = 1;
		for (int q = 0; q < lines.Count; q++)
		{
			Vector2 pos = origin.position;
			// Newest line (index shownLines, just written) sits nearest the origin: line q goes down
			// by (shownLines − q) heights plus half a height, scaled by UI scale.
			pos.y -= (height*(shownLines - q) + height/2)*options.UIScale;
			height = lines[q].txt.rectTransform.rect.height;
			lines[q].transform.position = pos;
		}
	}

	public void log(string msg)
	{
		// The pool grows only when every line is in use, so after clear the existing objects are
		// rewritten.
		if (shownLines >= lines.Count)
		{
			Vector2 pos = origin.position;
			GameObject newLine = Instantiate(linePrefab, pos, Quaternion.identity);
			newLine.transform.SetParent(content.transform);
			lines.Add(newLine.GetComponent<loggedLine>());
			lineCord.Add(new cord(-1,-1,-1));
		}
		
		lines[shownLines].txt.text = msg;
		// (-1,-1,-1) marks a line with no target. focus only moves the camera when cellInRange
		// accepts the stored cord.
		lineCord[shownLines] = new cord(-1,-1,-1);
		height = lines[shownLines].txt.rectTransform.rect.height * options.UIScale;
		// Sizes the scroll content to one line height more than the number of lines.
		content.sizeDelta = new Vector2(content.rect.width, height*(lines.Count+1));

		alignLogs();
		shownLines++;

		self.txt.text = msg;
		fullLog.SetActive(true);
	}

	public void log(string msg, cord target)
	{
		if (shownLines >= lines.Count)
		{
			Vector2 pos = origin.position;
			GameObject newLine = Instantiate(linePrefab, pos, Quaternion.identity);
			// Unlike the other overload, new lines here are scaled by UIScale.
			newLine.transform.localScale = new Vector3(options.UIScale,options.UIScale,options.UIScale);
			newLine.transform.SetParent(content.transform);
			lines.Add(newLine.GetComponent<loggedLine>());
			lineCord.Add(new cord(-1,-1,-1));
		}

		lines[shownLines].txt.text = msg;
		lineCord[shownLines] = new cord(target, 0, 0, 0);
		height = lines[shownLines].txt.rectTransform.rect.height * options.UIScale;
		content.sizeDelta = new Vector2(content.rect.width, height*(lines.Count+1));

		alignLogs();
		shownLines++;

		self.txt.text = msg;
		fullLog.SetActive(true);
	}
	public void clear()
	{
		// Keeps the pooled objects and resets shownLines so the next log reuses slot 0.
		for (int q = 0; q < lines.Count; q++)
		{
			lines[q].txt.text = string.Empty;
		}
		shownLines = 0;
		self.txt.text = string.Empty;
		fullLog.SetActive(false);
	}

	public void toggleLog()
	{
		smallLog.SetActive(!smallLog.activeSelf);
		largeLog.SetActive(!largeLog.activeSelf);
	}

	public void focus(int id)
	{
		if (playerBuilder.cellInRange(lineCord[id]))
		{
			playerBuilder.self.goToCord(lineCord[id],true);
		}
		else
		{
			return;
		}
	}
}
