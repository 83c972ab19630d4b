using UnityEngine;

/// <summary>
/// Call method attribute.
/// </summary>
public sealed class CallMethodInEditorAttribute : PropertyAttribute
{
	/// <summary>
	/// Carries no data. Code reading it can only react to its presence.
	/// </summary>
	public CallMethodInEditorAttribute() { }
}
