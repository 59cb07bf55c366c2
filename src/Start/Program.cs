// The start: stands in for the Unity host loading the game's scene. Not written yet.
public static class Program
{
    public static void Main()
    {
        System.Console.WriteLine("The start is not written yet.");
    }
}
