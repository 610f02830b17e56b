namespace Orbital
{
#if WINDOWS || XBOX
	static class Program
	{
        private static OrbitalGame MainGame;
        public static OrbitalGame GetGame()
        {
            if (MainGame == null)
            {
                MainGame = new OrbitalGame();
            }
            return MainGame;
        }


        static void Main(string[] args)
		{
            GetGame().Run();
		}
	}
#endif
}
