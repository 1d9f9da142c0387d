/*
 * Runs the game inside a using block so it is disposed. Any escaping exception and its inner chain
 * are logged before the log is written.
 */
using System;

namespace Cysavel
{
    static class Program
    {
        static void Main(string[] args)
        {
            try
            {
                using(CysavelGame game = new CysavelGame())
                {
                    game.Run();
                }
            } catch(Exception e)
            {
                AELogger.Log("Exception: " + e.Message, true, false );
                AELogger.Log("Exception: " + e.StackTrace, true, false );
                int exNum = 1;
                // Numbers inner exceptions from 1; since e is reassigned, the console shows the
                // innermost message.
                while(e.InnerException != null )
                {
                    e = e.InnerException;
                    AELogger.Log("InnerException " + exNum + ": " + e.Message, true, false );
                    AELogger.Log("InnerException " + exNum + ": " + e.StackTrace, true, false );
                    exNum++;
                }

                Console.WriteLine( e.Message );
            }

            AELogger.WriteLog();
        }
    }
}
