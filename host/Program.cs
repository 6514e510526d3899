// The start, standing in for the Unity engine's player: it builds the scenes in code and runs them.
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The start: builds the title scene, then reads typed lines, one command each, until quit or the
/// end of the input.
/// </summary>
public static class Program
{
	public static void Main()
	{
		Scenes.Register();
		SceneManager.LoadScene("title");
		Engine.Frame();
		Console.WriteLine(Scenes.Help);
		string line;
		while ((line = Console.ReadLine()) != null)
		{
			if (line.Trim() == "") continue;
			Console.WriteLine("> " + line.Trim());
			string output = Scenes.Command(line);
			if (output == null) break;
			if (output != "") Console.WriteLine(output);
			if (Engine.Quitting) break;
		}
	}
}
