// Does the COM host's part (a MIDAS application, which these machines lack):
// Example.exe HOST PORT USER PASSWORD SQL...
namespace Example
{
    using System;
    using KNmRdeasBD;

    /// <summary>
    /// Login goes first, with user and password as an object array; on success datos holds an
    /// object array whose first item is printed.
    /// </summary>
    class Program
    {
        static void Main(string[] args)
        {
            object datos;
            string error;
            KNmRdeas kactus = new KNmRdeas();
            kactus.Set_Appserver(args[0], args[1]);
            int resultado = kactus.ProgramLogin(new object[] { args[2], args[3] }, out datos, out error);
            Console.WriteLine("ProgramLogin: " + resultado + " " + (datos == null ? "" : ((object[])datos)[0]) + " " + error);
            // Each argument from the fifth on is run as one SQL statement; result 0 prints the
            // first item of datos, otherwise the error text.
            for (int i = 4; i < args.Length; i++)
            {
                resultado = kactus.EjecutarSQL(new object[] { args[i] }, out datos, out error);
                Console.WriteLine(args[i] + ": " + (resultado == 0 ? ((object[])datos)[0] : error));
            }
            Console.WriteLine("AS_GetProviderNames: " + ((Midas.IAppServer)kactus).AS_GetProviderNames());
            kactus.Dispose();
        }
    }
}
