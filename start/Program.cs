// The start: stands in for the engine's scene loading (a play-through is written under issue 4).
public static class Program
{
	public static int Main(string[] args)
	{
		PlayerLoop.Frame();
		return 0;
	}
}
