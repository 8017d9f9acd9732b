/*
 * Tests KNmRappa against a KNmRappaServer process running on this machine. The xUnit class fixture
 * shares one Servidor among all the tests in the class. xUnit builds a new class instance for each
 * test, so each test gets its own freshly connected KNmRappa and disposes of it afterwards. The
 * tests check how KNmRappa turns arguments, results and failures into what its callers get: DBNull
 * sent as empty data, a null reply returned as DBNull, and server faults and other errors raised
 * as COMException. The last test starts a private server and stops and restarts it, to see what
 * happens to sessions that were lost while in use.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using Xunit;

namespace KNmRappaBD.Tests
{
    public class KNmRappaTests : IClassFixture<Servidor>, IDisposable
    {
        private readonly Servidor servidor;
        private readonly KNmRappa rappa;
        /// <summary>
        /// These are targets for the out and ref arguments, reused by the calls within one test.
        /// dueno starts as null.
        /// </summary>
        private object salida;
        private string error;
        private object dueno;

        public KNmRappaTests(Servidor servidor)
        {
            this.servidor = servidor;
            rappa = servidor.Conecta();
        }

        /// <summary>
        /// Dispose_CierraElCanal has already disposed the object, so there this is a second
        /// Dispose. That test passes only if a repeated Dispose does not throw.
        /// </summary>
        public void Dispose()
        {
            rappa.Dispose();
        }

        [Fact]
        public void ProgramLogin_DevuelveElUsuario_YRechazaUnaClaveVacia()
        {
            Assert.Equal(0, rappa.ProgramLogin(new object[] { "ana", "clave" }, out salida, out error));
            Assert.Equal(new object[] { "ana" }, salida);
            // With an empty password the server returns 1 and gives its reason text in error.
            Assert.Equal(1, rappa.ProgramLogin(new object[] { "ana", "" }, out salida, out error));
            Assert.Equal("Usuario o clave vacíos", error);
        }

        [Fact]
        public void Generic_DevuelveLosDatos_YEnviaDBNullComoVacio()
        {
            Assert.Equal(2, rappa.Generic(new object[] { "a", 7 }, out salida));
            Assert.Equal(new object[] { "a", 7 }, salida);
            // DBNull.Value reaches the server as a one-element array holding an empty string. The
            // server echoes the array and returns its length, 1.
            Assert.Equal(1, rappa.Generic(DBNull.Value, out salida));
            Assert.Equal(new object[] { "" }, salida);
        }

        [Fact]
        public void BuscarFechaServidor_DevuelveElRelojDelServidor()
        {
            // The server process runs on the same machine and returns its DateTime.Now, so one
            // minute either side is allowed.
            Assert.InRange(rappa.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
        }

        [Fact]
        public void ActualizarSalidas_LlegaAlServidor()
        {
            rappa.ActualizarSalidas("KNM07");
            // The call returns nothing, and the server's log line arrives asynchronously through
            // the redirected output. The test therefore polls for up to 5 s under the same lock
            // that Servidor uses when it appends. Salida holds lines from every test, so the check
            // looks for the exact text, including the code KNM07.
            Assert.True(SpinWait.SpinUntil(() => { lock (servidor.Salida) return servidor.Salida.Contains("ActualizarSalidas KNM07"); }, 5000));
        }

        [Fact]
        public void BuscarPathProgramaArreglo_DaUnaRutaPorPrograma()
        {
            rappa.BuscarPathProgramaArreglo(new object[] { "KNM01", "KNM02" }, "-e", "A", "ana", out salida);
            // The server turns each program name into the name plus ".exe " plus pStParams, so two
            // names give two paths.
            Assert.Equal(new object[] { "KNM01.exe -e", "KNM02.exe -e" }, salida);
        }

        [Fact]
        public void GenerarRMT_CuentaLosDatos_YOtroFalloLlegaConSuTipo()
        {
            Assert.Equal(3, rappa.GenerarRMT(new object[] { 1, 2, 3 }));
            // A string where an array is expected fails with InvalidCastException. That failure
            // reaches the caller as a COMException whose message begins with the exception's type
            // name.
            COMException ex = Assert.Throws<COMException>(() => rappa.GenerarRMT("1"));
            Assert.StartsWith("System.InvalidCastException", ex.Message);
        }

        [Fact]
        public void AsignaEmpresa_YEjecutarSQL_UsanLaSesion()
        {
            rappa.ProgramLogin(new object[] { "ana", "clave" }, out salida, out error);
            rappa.AsignaEmpresa(new object[] { "ACME" });
            Assert.Equal(0, rappa.EjecutarSQL(new object[] { "select 1" }, out salida, out error));
            // The answer echoes the user, the company and the statement, which shows that the
            // login and the company set by the earlier calls were kept in the session.
            Assert.Equal(new object[] { "ana", "ACME", "select 1" }, salida);
            Assert.Equal(1, rappa.EjecutarSQL(new object[] { "" }, out salida, out error));
            Assert.Equal("No hay sentencia SQL", error);
        }

        [Fact]
        public void Midas_GuardaYLeeLosPaquetesDelProveedor()
        {
            int errores, registros;
            object parametros = DBNull.Value;
            // Nothing has been stored for "dsp" in this new session yet, so the reply is an empty
            // byte array with 0 records.
            Assert.Empty((byte[])rappa.AS_GetRecords("dsp", -1, out registros, 0, null, ref parametros, ref dueno));
            Assert.Equal(0, registros);
            byte[] paquete = Encoding.UTF8.GetBytes("<DATAPACKET/>");
            // The server returns null here, and the client hands it on as DBNull.Value.
            Assert.Equal(DBNull.Value, rappa.AS_ApplyUpdates("dsp", paquete, 0, out errores, ref dueno));
            // The packet stored by AS_ApplyUpdates comes back byte for byte, with a record count
            // of 1.
            Assert.Equal(paquete, rappa.AS_GetRecords("dsp", -1, out registros, 0, null, ref parametros, ref dueno));
            Assert.Equal(1, registros);
            Assert.Equal("dsp", rappa.AS_GetProviderNames());

            object valor = "p1";
            // AS_Execute stores Params under the provider name, and AS_GetParams reads them back.
            rappa.AS_Execute("dsp", "update", ref valor, ref dueno);
            Assert.Equal("p1", rappa.AS_GetParams("dsp", ref dueno));
            Assert.Equal("fila", rappa.AS_RowRequest("dsp", "fila", 0, ref dueno));
            Assert.Equal("a,b", rappa.AS_DataRequest("dsp", new object[] { "a", "b" }));
            // DBNull is sent as empty data, which the server joins into an empty string.
            Assert.Equal("", rappa.AS_DataRequest("dsp", DBNull.Value));
        }

        [Fact]
        public void FaultDelServidor_LlegaComoCOMExceptionConSuMensaje()
        {
            object valor = "p1";
            // An empty CommandText makes the server throw a FaultException. Its text arrives
            // unchanged as the COMException message.
            COMException ex = Assert.Throws<COMException>(() => rappa.AS_Execute("dsp", "", ref valor, ref dueno));
            Assert.Equal("No hay comando para dsp", ex.Message);
        }

        [Fact]
        public void Dispose_CierraElCanal()
        {
            rappa.Dispose();
            COMException ex = Assert.Throws<COMException>(() => rappa.BuscarFechaServidor());
            // After Dispose the call does not reach the server. The ObjectDisposedException
            // arrives wrapped in a COMException.
            Assert.StartsWith("System.ObjectDisposedException", ex.Message);
        }

        [Fact]
        public void SesionPerdida_VuelveAIniciarSesion_ORechazaConSuTexto()
        {
            // A private server is used so that stopping it leaves the shared fixture running for
            // the other tests.
            using (Servidor propio = new Servidor())
            {
                // ana logs in, sinClave is refused because its password is empty, and caido makes
                // no call before the server stops.
                KNmRappa ana = propio.Conecta(), sinClave = propio.Conecta(), caido = propio.Conecta();
                ana.ProgramLogin(new object[] { "ana", "clave" }, out salida, out error);
                sinClave.ProgramLogin(new object[] { "ana", "" }, out salida, out error);
                propio.Detiene();

                // With the server down, the test expects ProgramLogin to return 0 with salida set
                // to 0 and a nonempty error, rather than to throw.
                Assert.Equal(0, caido.ProgramLogin(new object[] { "ana", "clave" }, out salida, out error));
                Assert.Equal(0, salida);
                Assert.NotEmpty(error);

                // Inicia starts a new process on the same port. That process has no session state,
                // so the user "ana" in the answer shows that the client logged in again with the
                // credentials it kept. The company stays empty because none was ever assigned.
                propio.Inicia();
                Assert.Equal(0, ana.EjecutarSQL(new object[] { "select 1" }, out salida, out error));
                Assert.Equal(new object[] { "ana", "", "select 1" }, salida);
                // sinClave's repeated login with an empty password is refused, and the refusal
                // text reaches the caller as a COMException.
                COMException ex = Assert.Throws<COMException>(() => sinClave.EjecutarSQL(new object[] { "select 1" }, out salida, out error));
                Assert.Equal("Usuario o clave vacíos", ex.Message);
            }
        }
    }
}
