/// <summary>
/// Defines class Broken in the BuildFails data; its body holds a lone int token.
/// </summary>
public class Broken
{
	int
}
