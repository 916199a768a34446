// Stand-in for the Kactus application server, which can't be had here: it serves the library's
// contract IKNmRdeasWCF plainly, with these conventions.
// - net.tcp://localhost:PORT/KNmRdeasWCF, NetTcpBinding with SecurityMode.Transport, one instance per session.
//   Mono carries a fault's message to the client only with IncludeExceptionDetailInFaults.
// - One in-memory SQLite database per company, kept for the life of the process and shared by all
//   sessions; a session starts in company "" and AsignaEmpresa({code}) moves it to that company.
// - A data packet is the XML of a DataTable with its schema, as a string. Parameters bind as @p0, @p1, ...;
//   ProviderName is a table and a row is its rowid.
// - ProgramLogin({user, password}) accepts the USER=PASSWORD pairs given at the start; before it every
//   other operation throws FaultException("Sesión no iniciada").
// - Generic echoes pDataIN and returns its length; GenerarRMT returns the number of items in pDataIN.
// - ActualizarSalidas writes (code, user, date) to SALIDAS; BuscarPathProgramaArreglo reads RUTA of
//   PROGRAMAS by CODIGO; EjecutarSQL({sql, p0, ...}) gives 1 and the message on a SQLite error.
namespace KNmRdeasWCF
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.IO;
    using System.Linq;
    using System.ServiceModel;
    using KNmRdeasBD.ServiceReference;
    using Mono.Data.Sqlite;

    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class ServidorKNmRdeas : IKNmRdeasWCF
    {
        static Dictionary<string, string> claves = new Dictionary<string, string>();
        static Dictionary<string, SqliteConnection> empresas = new Dictionary<string, SqliteConnection>();
        string usuario;
        string empresa = "";

        public static ServiceHost Abrir(int puerto, string[] usuarios)
        {
            claves.Clear();
            foreach (string par in usuarios)
                claves[par.Substring(0, par.IndexOf('='))] = par.Substring(par.IndexOf('=') + 1);
            ServiceHost host = new ServiceHost(typeof(ServidorKNmRdeas));
            host.AddServiceEndpoint(typeof(IKNmRdeasWCF), new NetTcpBinding(SecurityMode.Transport), "net.tcp://localhost:" + puerto + "/KNmRdeasWCF");
            host.Open();
            return host;
        }

        static void Main(string[] args)
        {
            ServiceHost host = Abrir(int.Parse(args[0]), args.Skip(1).ToArray());
            Console.WriteLine("Escuchando en " + host.Description.Endpoints[0].Address + "; Enter para terminar");
            Console.ReadLine();
            host.Close();
        }

        SqliteConnection Bd()
        {
            if (usuario == null)
                throw new FaultException("Sesión no iniciada");
            if (!empresas.ContainsKey(empresa))
            {
                empresas[empresa] = new SqliteConnection("Data Source=:memory:");
                empresas[empresa].Open();
            }
            return empresas[empresa];
        }

        SqliteCommand Comando(string sql, params object[] valores)
        {
            SqliteCommand comando = new SqliteCommand(sql, Bd());
            for (int i = 0; i < valores.Length; i++)
                comando.Parameters.AddWithValue("@p" + i, valores[i]);
            return comando;
        }

        DataTable Consulta(string sql, params object[] valores)
        {
            DataTable tabla = new DataTable("Datos");
            new SqliteDataAdapter(Comando(sql, valores)).Fill(tabla);
            return tabla;
        }

        static string Paquete(DataTable tabla)
        {
            StringWriter texto = new StringWriter();
            tabla.WriteXml(texto, XmlWriteMode.WriteSchema);
            return texto.ToString();
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            DataTable delta = new DataTable();
            delta.ReadXml(new StringReader((string)Delta));
            SqliteDataAdapter adaptador = new SqliteDataAdapter("SELECT * FROM " + ProviderName, Bd());
            new SqliteCommandBuilder(adaptador);
            adaptador.ContinueUpdateOnError = true;
            adaptador.Update(delta);
            ErrorCount = delta.GetErrors().Length;
            return ErrorCount == 0 ? null : string.Join("\n", delta.GetErrors().Select(fila => fila.RowError));
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            DataTable tabla = Consulta(CommandText == "" ? "SELECT * FROM " + ProviderName : CommandText, Params);
            RecsOut = tabla.Rows.Count;
            return Paquete(tabla);
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            string marcas = string.Join(",", Data.Select((valor, i) => "@p" + i));
            return Paquete(Consulta("SELECT * FROM " + ProviderName + " WHERE rowid IN (" + marcas + ")", Data));
        }

        public object AS_GetProviderNames()
        {
            return Comando("SELECT ifnull(group_concat(name), '') FROM sqlite_master WHERE type = 'table'").ExecuteScalar();
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            return Paquete(Consulta("SELECT * FROM " + ProviderName + " LIMIT 0"));
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            return Paquete(Consulta("SELECT * FROM " + ProviderName + " WHERE rowid = @p0", Row));
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Params = Comando(CommandText, Params == null ? new object[0] : new[] { Params }).ExecuteNonQuery();
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            string clave;
            if (claves.TryGetValue((string)pDataIN[0], out clave) && clave == (string)pDataIN[1])
            {
                usuario = (string)pDataIN[0];
                pDataOUT = new object[] { usuario };
                pStError = "";
                return 0;
            }
            pDataOUT = null;
            pStError = "Usuario o clave no válidos";
            return 1;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            Bd();
            pDataOUT = pDataIN;
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            Bd();
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Comando("CREATE TABLE IF NOT EXISTS SALIDAS (CODIGO, USUARIO, FECHA); INSERT INTO SALIDAS VALUES (@p0, @p1, @p2)", pStCodProg, usuario, DateTime.Now).ExecuteNonQuery();
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            pDataOUT = pArrPrograma.Select(codigo => Comando("SELECT RUTA FROM PROGRAMAS WHERE CODIGO = @p0", codigo).ExecuteScalar()).ToArray();
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Bd();
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Bd();
            empresa = (string)pDataIN[0];
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            try
            {
                pDataOUT = new object[] { Paquete(Consulta((string)pDataIN[0], pDataIN.Skip(1).ToArray())) };
                pStError = "";
                return 0;
            }
            catch (SqliteException ex)
            {
                pDataOUT = new object[0];
                pStError = ex.Message;
                return 1;
            }
        }
    }
}
