/*
 * Connects a KCoPcoen object to the application server named by the first two arguments and logs
 * in with the last two. It then writes two rows to provider EJEMPLO, asks for records with command
 * text "fila", and prints each result and the server's date.
 */
using System;

using KCoPcoenBD;

namespace Example
{
    /// <summary>
    /// Does the desktop COM caller's part: Example.exe host port user password.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// args must hold host, port, user and password; with fewer, the first missing index throws
        /// IndexOutOfRangeException.
        /// </summary>
        public static void Main(string[] args)
        {
            KCoPcoen kcopcoen = new KCoPcoen();
            kcopcoen.Set_Appserver(args[0], args[1]);

            object datosSalida;
            string error;
            // A result of 1 means the login failed and error holds the reason, so the program
            // prints it and disposes the object before leaving.
            if (kcopcoen.ProgramLogin(new object[] { args[2], args[3] }, out datosSalida, out error) == 1)
            {
                Console.WriteLine(error);
                kcopcoen.Dispose();
                return;
            }

            int errores, registros;
            object propietario = null;
            object parametros = DBNull.Value;
            Console.WriteLine(kcopcoen.AS_ApplyUpdates("EJEMPLO", "primera fila", 0, out errores, ref propietario));
            Console.WriteLine(kcopcoen.AS_ApplyUpdates("EJEMPLO", "segunda fila", 0, out errores, ref propietario));
            // Count -1 sets no limit; ServidorAplicacion trims the matches only when Count is 0 or
            // more.
            Console.WriteLine(kcopcoen.AS_GetRecords("EJEMPLO", -1, out registros, 0, "fila", ref parametros, ref propietario));
            Console.WriteLine(kcopcoen.BuscarFechaServidor());
            kcopcoen.Dispose();
        }
    }
}
