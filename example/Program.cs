/*
 * Logs in to the application server named on the command line through KGnPplad and writes each
 * result to the console. Only when the login returns 0 does it go on to read the server's date,
 * select a company and run one query. The using block disposes the KGnPplad object on every path,
 * including the early return.
 */
using KGnPpladBD;
using System;

namespace Example
{
    /// <summary>
    /// Does a COM client's part: Example.exe HOST PORT USER PASSWORD.
    /// </summary>
    class Program
    {
        static void Main(string[] args)
        {
            using (KGnPplad lobjServer = new KGnPplad())
            {
                // args must hold host, port, user and password in that order; with fewer, the
                // args[0] read here or a later index throws IndexOutOfRangeException.
                lobjServer.Set_Appserver(args[0], args[1]);

                object lvarDataOut;
                string lstrError;
                // The input array is user then password. On a nonzero result the error text is
                // printed and the rest is skipped.
                int lintResult = lobjServer.ProgramLogin(new object[] { args[2], args[3] }, out lvarDataOut, out lstrError);
                Console.WriteLine("ProgramLogin: " + lintResult + " " + Texto(lvarDataOut));
                if (lintResult != 0)
                {
                    Console.WriteLine("Error: " + lstrError);
                    return;
                }

                Console.WriteLine("BuscarFechaServidor: " + lobjServer.BuscarFechaServidor());
                lobjServer.AsignaEmpresa(new object[] { "EMPRESA01" });
                Console.WriteLine("AsignaEmpresa: EMPRESA01");
                lintResult = lobjServer.EjecutarSQL(new object[] { "SELECT * FROM EMPLEADOS" }, out lvarDataOut, out lstrError);
                Console.WriteLine("EjecutarSQL: " + lintResult + " " + Texto(lvarDataOut) + " " + lstrError);
            }
        }

        /// <summary>
        /// Object arrays print as [a, b]; elements go through their own ToString, so a nested array
        /// prints as its type name. Any other value, null included, goes through Convert.ToString,
        /// which turns null into an empty string.
        /// </summary>
        static string Texto(object value)
        {
            object[] lvarArray = value as object[];
            return lvarArray == null ? Convert.ToString(value) : "[" + string.Join(", ", lvarArray) + "]";
        }
    }
}
