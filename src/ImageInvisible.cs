using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

// Helper GUI script to make transparent image.
// Transparent image can fill for example full screen buttons or some others.
// Unity don't have it out of box.
public class ImageInvisible : Graphic
{
	/// <summary>
	/// Emits no vertices, so nothing is drawn, but the rect still takes raycasts.
	/// </summary>
	protected override void OnFillVBO(List<UIVertex> vbo) { }
}
