/*
 * Xunit tests that drive KNmRdeas over net.tcp against ServidorKNmRdeas, hosted in this same
 * process. The static host opens once for the class. Each test gets a fresh client, logged in as
 * ana by the constructor and disposed afterwards. Company "" keeps one database for the whole
 * process, so each test creates tables under its own name. Reiniciar closes and reopens the host,
 * which drops every session but keeps the databases.
 */
namespace KNmRdeasBD.Tests
{
    using System;
    using System.Data;
    using System.IO;
    using System.Net;
    using System.Net.Sockets;
    using System.Runtime.InteropServices;
    using System.ServiceModel;
    using KNmRdeasWCF;
    using Xunit;

    // Los casos comparten el servidor sustituto, abierto en este proceso: una sola clase, sin paralelismo.
    public class KNmRdeasTests : IDisposable
    {
        /// <summary>
        /// The host and every client use this fixed port.
        /// </summary>
        const int Puerto = 18731;
        /// <summary>
        /// A static initializer, so the host opens on first use of the class; "ana=clave" splits at
        /// the '=' into user ana and password clave.
        /// </summary>
        static ServiceHost host = ServidorKNmRdeas.Abrir(Puerto, new[] { "ana=clave" });
        /// <summary>
        /// Field initializers run before the constructor body, so the client exists before the
        /// login below.
        /// </summary>
        KNmRdeas kactus = Nuevo();
        /// <summary>
        /// Assigned from kactus without a cast, so KNmRdeas implements IAppServer; the MIDAS calls
        /// go through it.
        /// </summary>
        Midas.IAppServer servidor;
        /// <summary>
        /// Passed as OwnerData by reference; the substitute server never reads or sets it.
        /// </summary>
        object dueño = null;

        public KNmRdeasTests()
        {
            object datos;
            string error;
            kactus.ProgramLogin(new object[] { "ana", "clave" }, out datos, out error);
            servidor = kactus;
        }

        public void Dispose()
        {
            kactus.Dispose();
        }

        /// <summary>
        /// Returns a client that has not logged in, for tests that need no session or a failed
        /// login.
        /// </summary>
        static KNmRdeas Nuevo()
        {
            KNmRdeas nuevo = new KNmRdeas();
            nuevo.Set_Appserver("localhost", Puerto.ToString());
            return nuevo;
        }

        /// <summary>
        /// Abrir clears the accepted users and installs only this pair. After
        /// Reiniciar("otro=clave"), ana is refused until the next restart.
        /// </summary>
        static void Reiniciar(string usuario)
        {
            host.Close();
            host = ServidorKNmRdeas.Abrir(Puerto, new[] { usuario });
        }

        /// <summary>
        /// Asserts result 0 and returns the first output item, the XML packet. The server runs
        /// every statement through a DataTable fill, so CREATE and INSERT also succeed and give an
        /// empty table.
        /// </summary>
        object Sql(params object[] datos)
        {
            object salida;
            string error;
            Assert.Equal(0, kactus.EjecutarSQL(datos, out salida, out error));
            return ((object[])salida)[0];
        }

        static DataTable Tabla(object paquete)
        {
            DataTable tabla = new DataTable();
            tabla.ReadXml(new StringReader((string)paquete));
            return tabla;
        }

        [Fact]
        public void ProgramLoginAceptaSoloElParDado()
        {
            object datos;
            string error;
            Assert.Equal(0, kactus.ProgramLogin(new object[] { "ana", "clave" }, out datos, out error));
            Assert.Equal(new object[] { "ana" }, datos);
            Assert.Equal(1, Nuevo().ProgramLogin(new object[] { "ana", "mala" }, out datos, out error));
            Assert.Equal("Usuario o clave no válidos", error);
        }

        [Fact]
        public void UnFalloDelServidorLlegaComoCOMException()
        {
            Midas.IAppServer sinSesion = Nuevo();
            // The server throws FaultException while the session has no user; the test expects the
            // client to surface it as COMException with the same message.
            Assert.Equal("Sesión no iniciada", Assert.Throws<COMException>(() => sinSesion.AS_GetProviderNames()).Message);
        }

        [Fact]
        public void EjecutarSQLDevuelveElPaqueteOElError()
        {
            Sql("CREATE TABLE CIUDADES (CODIGO INTEGER PRIMARY KEY, NOMBRE TEXT)");
            Sql("INSERT INTO CIUDADES VALUES (@p0, @p1)", 1, "Bogotá");
            Assert.Equal("Bogotá", Tabla(Sql("SELECT * FROM CIUDADES")).Rows[0]["NOMBRE"]);
            object salida;
            string error;
            // The misspelled keyword raises a SqliteException, which the server turns into result
            // 1 and the SQLite message.
            Assert.Equal(1, kactus.EjecutarSQL(new object[] { "SELEC 1" }, out salida, out error));
            Assert.Contains("syntax error", error);
        }

        [Fact]
        public void AS_GetRecordsLeeLaTablaConOSinParametros()
        {
            Sql("CREATE TABLE CARGOS (CODIGO TEXT, NOMBRE TEXT)");
            Sql("INSERT INTO CARGOS VALUES ('A', 'Analista'), ('G', 'Gerente')");
            int filas;
            object parametros = DBNull.Value;
            // With a null command and DBNull parameters, the test expects a read of the whole
            // table: 2 rows.
            Assert.Equal(2, Tabla(servidor.AS_GetRecords("CARGOS", -1, out filas, 0, null, ref parametros, ref dueño)).Rows.Count);
            Assert.Equal(2, filas);
            // A single value, which the test expects to bind as @p0.
            parametros = "G";
            DataTable tabla = Tabla(servidor.AS_GetRecords("CARGOS", -1, out filas, 0, "SELECT NOMBRE FROM CARGOS WHERE CODIGO = @p0", ref parametros, ref dueño));
            Assert.Equal("Gerente", tabla.Rows[0][0]);
            Assert.Equal(1, filas);
        }

        [Fact]
        public void AS_ApplyUpdatesInsertaLasFilasYCuentaLosErrores()
        {
            Sql("CREATE TABLE AREAS (CODIGO INTEGER PRIMARY KEY, NOMBRE TEXT)");
            // Builds the delta as a packet with one row (1, 'Ventas'). ReadXml leaves that row
            // Added, so the adapter inserts it.
            object delta = Sql("SELECT 1 AS CODIGO, 'Ventas' AS NOMBRE");
            int errores;
            // With no errors the server returns null, which the test expects back as DBNull.Value.
            Assert.Equal(DBNull.Value, servidor.AS_ApplyUpdates("AREAS", delta, 0, out errores, ref dueño));
            Assert.Equal(0, errores);
            Assert.Equal("Ventas", Tabla(Sql("SELECT NOMBRE FROM AREAS WHERE CODIGO = 1")).Rows[0][0]);
            // Inserting CODIGO 1 again breaks the primary key. ContinueUpdateOnError records it as
            // a row error, so the count is 1 and the messages come back as a string.
            Assert.IsType<string>(servidor.AS_ApplyUpdates("AREAS", delta, 0, out errores, ref dueño));
            Assert.Equal(1, errores);
        }

        [Fact]
        public void LasPeticionesDeMidasDevuelvenLoPedido()
        {
            Sql("CREATE TABLE BANCOS (NOMBRE TEXT)");
            Sql("INSERT INTO BANCOS VALUES ('Uno'), ('Dos'), ('Tres')");
            // Split is needed because tables from other tests share this database.
            Assert.Contains("BANCOS", ((string)servidor.AS_GetProviderNames()).Split(','));
            DataTable campos = Tabla(servidor.AS_GetParams("BANCOS", ref dueño));
            Assert.Equal("NOMBRE", campos.Columns[0].ColumnName);
            Assert.Empty(campos.Rows);
            // Rows inserted in order into a table without an INTEGER PRIMARY KEY get rowids 1, 2
            // and 3, so row 2 is 'Dos'.
            Assert.Equal("Dos", Tabla(servidor.AS_RowRequest("BANCOS", 2, 0, ref dueño)).Rows[0][0]);
            DataTable filas = Tabla(servidor.AS_DataRequest("BANCOS", new object[] { 1, 3 }));
            Assert.Equal(new object[] { "Uno", "Tres" }, new[] { filas.Rows[0][0], filas.Rows[1][0] });
            object parametros = "Dos";
            // Deletes 'Uno' and 'Tres'; the server puts the affected-row count, 2, back into
            // Params.
            servidor.AS_Execute("BANCOS", "DELETE FROM BANCOS WHERE NOMBRE <> @p0", ref parametros, ref dueño);
            Assert.Equal(2, parametros);
        }

        [Fact]
        public void AsignaEmpresaSeparaLosDatos()
        {
            // Each company code gets its own in-memory database, so company 02 starts empty.
            kactus.AsignaEmpresa(new object[] { "01" });
            Sql("CREATE TABLE NOMINAS (VALOR)");
            kactus.AsignaEmpresa(new object[] { "02" });
            Assert.DoesNotContain("NOMINAS", (string)servidor.AS_GetProviderNames());
        }

        [Fact]
        public void LosServiciosDeKactusResponden()
        {
            object salida;
            // The test expects DBNull to reach the server as the one-item array {""}, which
            // Generic echoes with length 1.
            Assert.Equal(1, kactus.Generic(DBNull.Value, out salida));
            Assert.Equal(new object[] { "" }, salida);
            Assert.Equal(3, kactus.GenerarRMT(new object[] { 1, 2, 3 }));
            Assert.InRange(kactus.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
            kactus.ActualizarSalidas("NM001");
            Assert.Equal("ana", Tabla(Sql("SELECT USUARIO FROM SALIDAS WHERE CODIGO = 'NM001'")).Rows[0][0]);
            Sql("CREATE TABLE PROGRAMAS (CODIGO, RUTA)");
            Sql("INSERT INTO PROGRAMAS VALUES ('NM001', 'nomina/nm001')");
            kactus.BuscarPathProgramaArreglo(new object[] { "NM001", "XX" }, "", "", "", out salida);
            Assert.Equal(new object[] { "nomina/nm001", null }, salida);
        }

        [Fact]
        public void UnaSesionCaidaSeIniciaDeNuevo()
        {
            // The restart drops the session; the calls below expect the client to carry on.
            Reiniciar("ana=clave");
            int filas;
            object parametros = DBNull.Value;
            servidor.AS_GetRecords("", -1, out filas, 0, "SELECT 1", ref parametros, ref dueño);
            Assert.Equal(1, filas);
            Reiniciar("ana=clave");
            Sql("SELECT 1");
            Reiniciar("otro=clave");
            try
            {
                Assert.Equal("Usuario o clave no válidos", Assert.Throws<COMException>(() => Sql("SELECT 1")).Message);
            }
            finally
            {
                // Restores ana so the tests that follow can log in.
                Reiniciar("ana=clave");
            }
            // Accepts one connection on a free loopback port and shuts down its send side, so the
            // client gets no reply.
            TcpListener cortador = new TcpListener(IPAddress.Loopback, 0);
            cortador.Start();
            cortador.BeginAcceptSocket(r => cortador.EndAcceptSocket(r).Shutdown(SocketShutdown.Send), null);
            KNmRdeas caido = new KNmRdeas();
            caido.Set_Appserver("localhost", ((IPEndPoint)cortador.LocalEndpoint).Port.ToString());
            object datos;
            string error;
            // The test expects a failed connection to give result 1 rather than an exception.
            Assert.Equal(1, caido.ProgramLogin(new object[] { "ana", "clave" }, out datos, out error));
        }
    }
}
