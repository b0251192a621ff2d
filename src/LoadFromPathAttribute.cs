using System;

/// <summary>
/// Marks a field that the editor fills from the asset at Path.
/// </summary>
[AttributeUsage(AttributeTargets.Field)]
public class LoadFromPathAttribute : Attribute
{
	public string Path { get; private set; }

	public LoadFromPathAttribute(string path)
	{
		Path = path;
	}
}
