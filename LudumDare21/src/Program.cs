namespace LudumDare21
{
#if WINDOWS || XBOX || DESKTOPGL
    static class Program
    {
        static void Main(string[] args)
        { 
            using (Escape game = new Escape())
            {
                game.Run();
            }
        }
    }
#endif
}
