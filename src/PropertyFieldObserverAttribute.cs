using System;

/// <summary>
/// Marks a field whose edits in the editor are reported to IntField/FloatField of its MonoBehaviourEx.
/// </summary>
[AttributeUsage(AttributeTargets.Field)]
public class PropertyFieldObserverAttribute : Attribute
{
	public Type Type { get; private set; }

	public PropertyFieldObserverAttribute(Type type)
	{
		Type = type;
	}
}
