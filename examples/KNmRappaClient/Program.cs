// Does the Kactus client's part: creates a KNmRappa, points it at the application server and uses it.
// Usage: KNmRappaClient.exe HOST PORT USER PASSWORD COMPANY STATEMENT
using System;
using System.Text;
using KNmRappaBD;

namespace KNmRappaClient
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            // The object is disposed in the finally block, so its connection is closed even when a
            // call throws or when the program returns early after a refused login.
            KNmRappa rappa = new KNmRappa();
            try
            {
                // Takes HOST and PORT from the command line before the first call that needs the
                // server.
                rappa.Set_Appserver(args[0], args[1]);

                object datosSalida;
                string error;
                // A nonzero result means the login was refused and error holds the reason. The
                // program then ends with exit code 1.
                if (rappa.ProgramLogin(new object[] { args[2], args[3] }, out datosSalida, out error) != 0)
                {
                    Console.WriteLine("ProgramLogin: " + error);
                    return 1;
                }
                // datosSalida is typed object, so it is cast to object[] before its items are
                // printed.
                Console.WriteLine("ProgramLogin: " + string.Join(",", (object[])datosSalida));

                // Sets the company from args[4] in the session before the statement in args[5]
                // runs.
                rappa.AsignaEmpresa(new object[] { args[4] });
                int resultado = rappa.EjecutarSQL(new object[] { args[5] }, out datosSalida, out error);
                Console.WriteLine("EjecutarSQL: " + resultado + " " + string.Join(",", (object[])datosSalida) + error);

                int errores;
                // dueno starts as null and is passed by ref to both provider calls.
                object dueno = null;
                rappa.AS_ApplyUpdates("dspEmpleados", Encoding.UTF8.GetBytes("<DATAPACKET/>"), 0, out errores, ref dueno);
                Console.WriteLine("AS_ApplyUpdates: " + errores + " errores");

                int registros;
                object parametros = DBNull.Value;
                object paquete = rappa.AS_GetRecords("dspEmpleados", -1, out registros, 0, null, ref parametros, ref dueno);
                // The record packet comes back as object. It is cast to byte[] and printed as
                // UTF-8 text.
                Console.WriteLine("AS_GetRecords: " + registros + " " + Encoding.UTF8.GetString((byte[])paquete));

                Console.WriteLine("BuscarFechaServidor: " + rappa.BuscarFechaServidor().ToString("yyyy-MM-dd"));
                return 0;
            }
            finally
            {
                rappa.Dispose();
            }
        }
    }
}
