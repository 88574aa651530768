/*
 * Runs KCoPcoen against ServidorAplicacion hosted in the test process. xUnit builds a new instance
 * per test, so the constructor opens a fresh host on a free loopback port and points kcopcoen at
 * it, and Dispose closes both afterwards. Ingresar, Guardar and Leer wrap a login, a write and an
 * unlimited read together with their checks. The tests expect server results to pass through,
 * DBNull.Value to travel as one empty item, server faults and a disposed channel to surface as
 * COMException, and a lost session to be entered again with the last login data before the call is
 * repeated.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.ServiceModel;

using AppServer;
using Xunit;

namespace KCoPcoenBD.Tests
{
    /// <summary>
    /// Each test opens the stand-in application server on its own loopback port and drives
    /// KCoPcoen as the COM caller does. Rows are shared by the whole process, so each test uses
    /// its own provider names.
    /// </summary>
    public class KCoPcoenTests : IDisposable
    {
        private readonly int puerto;
        /// <summary>
        /// Not readonly because some tests restart the server and store the new host here; Dispose
        /// closes whichever host is current.
        /// </summary>
        private ServiceHost host;
        private readonly KCoPcoen kcopcoen = new KCoPcoen();
        /// <summary>
        /// Passed by ref as OwnerData to every provider call in a test.
        /// </summary>
        private object propietario = null;

        public KCoPcoenTests()
        {
            // Binding to port 0 lets the system choose a free port, which is read and released so
            // the host can open on it.
            TcpListener libre = new TcpListener(IPAddress.Loopback, 0);
            libre.Start();
            puerto = ((IPEndPoint)libre.LocalEndpoint).Port;
            libre.Stop();
            host = ServidorAplicacion.Abrir(puerto);
            kcopcoen.Set_Appserver("localhost", puerto.ToString());
        }

        public void Dispose()
        {
            kcopcoen.Dispose();
            host.Close();
        }

        /// <summary>
        /// The user is always "ana"; the server accepts a login only when both user and password
        /// are non-empty.
        /// </summary>
        private int Ingresar(string clave, out object salida, out string error)
        {
            return kcopcoen.ProgramLogin(new object[] { "ana", clave }, out salida, out error);
        }

        private void Ingresar()
        {
            object salida;
            string error;
            Assert.Equal(0, Ingresar("secreta", out salida, out error));
        }

        private void Guardar(string proveedor, string fila)
        {
            int errores;
            // The server's AS_ApplyUpdates returns null, and the test expects KCoPcoen to hand it
            // back as DBNull.Value.
            Assert.Equal(DBNull.Value, kcopcoen.AS_ApplyUpdates(proveedor, fila, 0, out errores, ref propietario));
            Assert.Equal(0, errores);
        }

        private object Leer(string proveedor, string texto, out int registros)
        {
            object parametros = DBNull.Value;
            object filas = kcopcoen.AS_GetRecords(proveedor, -1, out registros, 0, texto, ref parametros, ref propietario);
            // The server never assigns Params, so this "" is what KCoPcoen gives back for the
            // DBNull.Value it sent.
            Assert.Equal("", parametros);
            return filas;
        }

        [Fact]
        public void ProgramLogin_IngresaYDevuelveLaRazonDelFallo()
        {
            object salida;
            string error;
            Assert.Equal(0, Ingresar("secreta", out salida, out error));
            Assert.Equal(new object[] { "ana" }, salida);
            Assert.Equal("", error);

            // An empty password makes the server answer 1 with "Falta la clave".
            Assert.Equal(1, Ingresar("", out salida, out error));
            Assert.Equal("Falta la clave", error);

            // With the host closed nothing answers, and KCoPcoen is expected to return 1 with a
            // non-empty message and salida set to 0 rather than throw.
            host.Close();
            Assert.Equal(1, Ingresar("secreta", out salida, out error));
            Assert.Equal(0, salida);
            Assert.NotEmpty(error);
        }

        [Fact]
        public void Proveedor_LeeLasFilasGuardadas()
        {
            Ingresar();
            Guardar("LECTURA", "uno");
            Guardar("LECTURA", "dos");

            int registros;
            // Buscar turns null or "" into "", which every row contains, so both rows come back
            // joined by "\n".
            Assert.Equal("uno\ndos", Leer("LECTURA", null, out registros));
            Assert.Equal(2, registros);

            Assert.Contains("LECTURA", ((string)kcopcoen.AS_GetProviderNames()).Split(','));
            // AS_GetParams answers with the number of rows held for the provider.
            Assert.Equal(2, kcopcoen.AS_GetParams("LECTURA", ref propietario));
            // AS_RowRequest returns the first row containing "do", which is "dos".
            Assert.Equal("dos", kcopcoen.AS_RowRequest("LECTURA", "do", 0, ref propietario));
            Assert.Equal("a,b", kcopcoen.AS_DataRequest("LECTURA", new object[] { "a", "b" }));
            // DBNull.Value reaches the server as one empty item, so joining it with "," gives "".
            Assert.Equal("", kcopcoen.AS_DataRequest("LECTURA", DBNull.Value));
        }

        [Fact]
        public void Proveedor_EscribeYBorraFilas()
        {
            Ingresar();
            Guardar("ESCRITURA", "queda");
            Guardar("ESCRITURA", "borrar 1");
            Guardar("ESCRITURA", "borrar 2");

            object parametros = null;
            // Both rows containing "borrar" are removed, and the server returns that count through
            // Params.
            kcopcoen.AS_Execute("ESCRITURA", "borrar", ref parametros, ref propietario);
            Assert.Equal(2, parametros);

            int registros;
            Assert.Equal("queda", Leer("ESCRITURA", "", out registros));
        }

        [Fact]
        public void Generic_DevuelveLosDatosYEnviaDBNullComoUnItemVacio()
        {
            Ingresar();
            object salida;
            Assert.Equal(2, kcopcoen.Generic(new object[] { "a", 1 }, out salida));
            Assert.Equal(new object[] { "a", 1 }, salida);

            // DBNull.Value goes out as the one-item array { "" }, which the server echoes, so the
            // returned count is 1.
            Assert.Equal(1, kcopcoen.Generic(DBNull.Value, out salida));
            Assert.Equal(new object[] { "" }, salida);
        }

        [Fact]
        public void FechaEmpresaYSalidas()
        {
            Ingresar();
            // The server runs on this machine, so its clock should be within a minute of the local
            // one.
            Assert.InRange(kcopcoen.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));

            kcopcoen.AsignaEmpresa(new object[] { "EMP1" });
            kcopcoen.ActualizarSalidas("PRG1");
            int registros;
            // The server stores the row as usuario + " " + empresa + " " + code, so AsignaEmpresa
            // must come first; without it the row would read "ana  PRG1".
            Assert.Equal("ana EMP1 PRG1", Leer("SALIDAS", "PRG1", out registros));
        }

        [Fact]
        public void RutasDeProgramasYRMT()
        {
            Ingresar();
            object rutas;
            kcopcoen.BuscarPathProgramaArreglo(new object[] { "P1", "P2" }, "-x", "A", "ana", out rutas);
            Assert.Equal(new object[] { "P1.exe -x", "P2.exe -x" }, rutas);

            // GenerarRMT returns the RMT row count after adding, which is 1 because no other test
            // here writes to RMT, and the stored row is the items joined by ",".
            Assert.Equal(1, kcopcoen.GenerarRMT(new object[] { "r", 7 }));
            int registros;
            Assert.Equal("r,7", Leer("RMT", "", out registros));
        }

        [Fact]
        public void EjecutarSQL_DevuelveLaSentenciaOElError()
        {
            Ingresar();
            object salida;
            string error;
            Assert.Equal(0, kcopcoen.EjecutarSQL(new object[] { "SELECT 1" }, out salida, out error));
            Assert.Equal(new object[] { "SELECT 1" }, salida);
            Assert.Equal("", error);

            Assert.Equal(1, kcopcoen.EjecutarSQL(new object[] { "" }, out salida, out error));
            Assert.Equal("La sentencia esta vacia", error);
        }

        [Fact]
        public void FalloDelServidor_LlegaComoCOMException()
        {
            // No login was made, so the server throws a FaultException, which KCoPcoen is expected
            // to rethrow as a COMException with the same message.
            COMException e = Assert.Throws<COMException>(() => kcopcoen.BuscarFechaServidor());
            Assert.Equal("La sesion no ha ingresado con ProgramLogin", e.Message);
        }

        [Fact]
        public void Reconexion_IngresaDeNuevoYRepiteLaLlamada()
        {
            Ingresar();
            Guardar("RECONEXION", "fila");
            host.Close();
            // Rows live in a static dictionary, so they survive the restart, but the new session
            // has no user.
            host = ServidorAplicacion.Abrir(puerto);

            int registros;
            // The read succeeds only if KCoPcoen logs in again on the new session and repeats the
            // call.
            Assert.Equal("fila", Leer("RECONEXION", "", out registros));

            object salida;
            string error;
            Assert.Equal(1, Ingresar("", out salida, out error));
            host.Close();
            host = ServidorAplicacion.Abrir(puerto);
            // The automatic login repeats the last attempt, whose password is empty, so its
            // failure reason surfaces as the COMException message.
            COMException e = Assert.Throws<COMException>(() => Leer("RECONEXION", "", out registros));
            Assert.Equal("Falta la clave", e.Message);
        }

        [Fact]
        public void Dispose_LiberaElCanal()
        {
            Ingresar();
            kcopcoen.Dispose();
            COMException e = Assert.Throws<COMException>(() => kcopcoen.BuscarFechaServidor());
            // After Dispose, the message is expected to begin with the full name of
            // ObjectDisposedException.
            Assert.StartsWith(typeof(ObjectDisposedException).FullName, e.Message);
        }
    }
}
