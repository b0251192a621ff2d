using System.Text;

public static class StringExtensions
{
	/// <summary>
	/// "play_backward" -> "PlayBackward": each part's first letter is raised, the rest kept as is.
	/// </summary>
	public static string SnakeToUpperCamel(this string self)
	{
		if (string.IsNullOrEmpty(self))
		{
			return self;
		}

		StringBuilder builder = new StringBuilder(self.Length);
		foreach (string part in self.Split('_'))
		{
			if (part.Length == 0)
			{
				continue;
			}
			builder.Append(char.ToUpperInvariant(part[0]));
			builder.Append(part, 1, part.Length - 1);
		}
		return builder.ToString();
	}
}
