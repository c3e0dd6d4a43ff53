/*
 * Entry point: builds the game, runs its loop, and disposes of it on exit.
 */
namespace LD30
{
    internal static class Program
    {
        static void Main(string[] args)
        {
            using (LD30Game game = new LD30Game())
            {
                game.Run();
            }
        }
    }
}
