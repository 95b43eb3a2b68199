/*
 * Runs each xUnit test against a Servicio host on its own loopback port, reached only through a
 * KGnPplad object aimed at that port by the constructor. xUnit builds a new instance per test, so
 * each test gets a fresh port, host, client and server session. The provider store in Servicio is
 * static, so it outlives hosts and is shared by every test in the process. Helpers log in, capture
 * what the host prints, and restart the host so tests can see how KGnPplad handles a dropped
 * session.
 */
using KGnPpladBD;
using KGnPpladWCF;
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.ServiceModel;
using Xunit;

namespace KGnPpladBD.Tests
{
    /// <summary>
    /// Each test hosts the stand-in server on a free loopback port and calls it through KGnPplad.
    /// </summary>
    public class KGnPpladTests : IDisposable
    {
        readonly int g_port;
        ServiceHost g_host;
        readonly KGnPplad g_kgn = new KGnPplad();

        public KGnPpladTests()
        {
            // Port 0 makes the system choose a free port, which is read back and released so
            // Servicio.Abrir can bind it.
            TcpListener llistener = new TcpListener(IPAddress.Loopback, 0);
            llistener.Start();
            g_port = ((IPEndPoint)llistener.LocalEndpoint).Port;
            llistener.Stop();
            g_host = Servicio.Abrir(g_port);
            g_kgn.Set_Appserver("localhost", g_port.ToString());
        }

        public void Dispose()
        {
            g_kgn.Dispose();
            g_host.Close();
        }

        /// <summary>
        /// The user is fixed; Servicio fails the login only when the user or the password is empty.
        /// </summary>
        int Login(string clave, out object pDataOUT, out string pStError)
        {
            return g_kgn.ProgramLogin(new object[] { "juan", clave }, out pDataOUT, out pStError);
        }

        void Login()
        {
            object lvarDataOut;
            string lstrError;
            Assert.Equal(0, Login("clave", out lvarDataOut, out lstrError));
        }

        /// <summary>
        /// Servicio runs in this process and prints each call to Console, so redirecting
        /// Console.Out around the action captures that line. The finally block restores the writer
        /// even when the action throws.
        /// </summary>
        string Salida(Action action)
        {
            TextWriter lwriter = Console.Out;
            StringWriter lsalida = new StringWriter();
            Console.SetOut(lsalida);
            try { action(); } finally { Console.SetOut(lwriter); }
            return lsalida.ToString();
        }

        [Fact]
        public void FallasLleganComoCOMException()
        {
            // A KGnPplad without Set_Appserver is expected to throw COMException. After login,
            // Servicio's FaultException for an empty company array must reach the caller as a
            // COMException carrying the fault text.
            Assert.Throws<COMException>(() => new KGnPplad().BuscarFechaServidor());
            Login();
            COMException lex = Assert.Throws<COMException>(() => g_kgn.AsignaEmpresa(new object[0]));
            Assert.Contains("No se indicó la empresa", lex.Message);
        }

        [Fact]
        public void SetAppserverConectaYBuscarFechaServidor()
        {
            // Servicio returns DateTime.Now on the same machine, so one minute either way covers
            // the call's delay.
            Assert.InRange(g_kgn.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
        }

        [Fact]
        public void ProgramLogin()
        {
            object lvarDataOut;
            string lstrError;
            // An empty password gives 1 and Servicio's error text, which contains "contraseña".
            Assert.Equal(1, Login("", out lvarDataOut, out lstrError));
            Assert.Contains("contraseña", lstrError);
            Assert.Equal(0, Login("clave", out lvarDataOut, out lstrError));
            Assert.Equal(new object[] { "juan" }, lvarDataOut);
            Assert.Equal("", lstrError);

            g_host.Close();
            // With the host closed, the login is still expected to return 0, but with integer 0 as
            // output instead of an array and a nonempty error text.
            Assert.Equal(0, Login("clave", out lvarDataOut, out lstrError));
            Assert.Equal(0, lvarDataOut);
            Assert.NotEmpty(lstrError);
        }

        [Fact]
        public void Generic()
        {
            Login();
            object lvarDataOut;
            // Servicio's Generic echoes its input and returns its length, 2 here.
            Assert.Equal(2, g_kgn.Generic(new object[] { "a", 1 }, out lvarDataOut));
            Assert.Equal(new object[] { "a", 1 }, lvarDataOut);
            // A DBNull input is expected to arrive as a one-element array holding "", so the
            // length is 1.
            Assert.Equal(1, g_kgn.Generic(DBNull.Value, out lvarDataOut));
            Assert.Equal(new object[] { "" }, lvarDataOut);
        }

        [Fact]
        public void ActualizarSalidas()
        {
            Login();
            // Servicio prints the operation name, then its arguments formatted by Texto, hence
            // "ActualizarSalidas [P001]".
            Assert.Contains("ActualizarSalidas [P001]", Salida(() => g_kgn.ActualizarSalidas("P001")));
        }

        [Fact]
        public void BuscarPathProgramaArreglo()
        {
            Login();
            object lvarDataOut;
            g_kgn.BuscarPathProgramaArreglo(new object[] { "P1", "P2" }, "-x", "A", "juan", out lvarDataOut);
            // Each name becomes "programas/" + name + ".exe", plus a space and "-x" because the
            // parameters are not empty.
            Assert.Equal(new object[] { "programas/P1.exe -x", "programas/P2.exe -x" }, lvarDataOut);
        }

        [Fact]
        public void GenerarRMT()
        {
            Login();
            Assert.Equal(3, g_kgn.GenerarRMT(new object[] { 1, 2, 3 }));
        }

        [Fact]
        public void AsignaEmpresaYEjecutarSQL()
        {
            Login();
            g_kgn.AsignaEmpresa(new object[] { "E01" });
            object lvarDataOut;
            string lstrError;
            Assert.Equal(0, g_kgn.EjecutarSQL(new object[] { "SELECT 1" }, out lvarDataOut, out lstrError));
            // EjecutarSQL answers with the session's user, its company and the statement, so this
            // also shows the company set above was kept in the session.
            Assert.Equal(new object[] { "juan", "E01", "SELECT 1" }, lvarDataOut);
            Assert.Equal("", lstrError);
            Assert.Equal(1, g_kgn.EjecutarSQL(new object[] { "" }, out lvarDataOut, out lstrError));
            Assert.NotEmpty(lstrError);
        }

        [Fact]
        public void AS_ApplyUpdatesYAS_GetRecords()
        {
            Login();
            int lintRecs;
            object lvarOwner = null;
            object lvarParams = new object[] { "p1", "p2" };
            // No test stores a delta under "Nuevo", so RecsOut is 0 and the first element is null.
            // The null command text is expected back as "", and the array parameters pass through
            // unchanged.
            object[] lvarResult = (object[])g_kgn.AS_GetRecords("Nuevo", -1, out lintRecs, 0, null, ref lvarParams, ref lvarOwner);
            Assert.Equal(new object[] { null, "", new object[] { "p1", "p2" } }, lvarResult);
            Assert.Equal(0, lintRecs);

            // Servicio's AS_ApplyUpdates returns null, which the client is expected to hand back
            // as DBNull.
            Assert.Equal(DBNull.Value, g_kgn.AS_ApplyUpdates("Empleados", "delta", 0, out lintRecs, ref lvarOwner));
            // A scalar parameter is expected to travel wrapped in an array, here {7}; further
            // down, DBNull travels as {""}.
            lvarParams = 7;
            lvarResult = (object[])g_kgn.AS_GetRecords("Empleados", -1, out lintRecs, 0, "SELECT", ref lvarParams, ref lvarOwner);
            Assert.Equal(new object[] { "delta", "SELECT", new object[] { 7 } }, lvarResult);
            Assert.Equal(1, lintRecs);
            lvarParams = DBNull.Value;
            lvarResult = (object[])g_kgn.AS_GetRecords("Empleados", -1, out lintRecs, 0, "SELECT", ref lvarParams, ref lvarOwner);
            Assert.Equal(new object[] { "" }, lvarResult[2]);

            // A delta sent on a lost connection is not resent after the reconnect.
            Reiniciar();
            Assert.Throws<COMException>(() => g_kgn.AS_ApplyUpdates("Perdido", "delta", 0, out lintRecs, ref lvarOwner));
            g_kgn.AS_GetRecords("Perdido", -1, out lintRecs, 0, "SELECT", ref lvarParams, ref lvarOwner);
            // The static store survives the restart, so a count of 0 shows that the failed call's
            // delta never reached the server.
            Assert.Equal(0, lintRecs);
        }

        [Fact]
        public void AS_GetProviderNamesYAS_GetParams()
        {
            Login();
            int lintErrores;
            object lvarOwner = "dueño";
            g_kgn.AS_ApplyUpdates("Cargos", "delta", 0, out lintErrores, ref lvarOwner);
            // Other tests also store providers in the shared static store, so the list is checked
            // for "Cargos" rather than compared whole.
            Assert.Contains("Cargos", ((string)g_kgn.AS_GetProviderNames()).Split(';'));
            // Servicio's AS_GetParams returns the OwnerData it receives.
            Assert.Equal("dueño", g_kgn.AS_GetParams("Cargos", ref lvarOwner));
        }

        [Fact]
        public void AS_DataRequestAS_RowRequestAS_Execute()
        {
            Login();
            Assert.Equal(new object[] { "" }, g_kgn.AS_DataRequest("Cargos", DBNull.Value));
            Assert.Equal(new object[] { "d" }, g_kgn.AS_DataRequest("Cargos", new object[] { "d" }));
            object lvarOwner = null;
            Assert.Equal("fila", g_kgn.AS_RowRequest("Cargos", "fila", 0, ref lvarOwner));
            object lvarParams = "x";
            // AS_Execute returns nothing, so its arguments are checked through the line Servicio
            // prints.
            Assert.Contains("AS_Execute [Cargos, DELETE, x]", Salida(() => g_kgn.AS_Execute("Cargos", "DELETE", ref lvarParams, ref lvarOwner)));
        }

        /// <summary>
        /// Closing the host drops the client's session and its login; the new host listens on the
        /// same port, so KGnPplad can reach it again.
        /// </summary>
        void Reiniciar()
        {
            g_host.Close();
            g_host = Servicio.Abrir(g_port);
        }

        [Fact]
        public void ReconectaYRepiteElLogin()
        {
            Login();
            Reiniciar();
            object lvarDataOut;
            string lstrError;
            // The statement is not sent again; the rebuilt channel answers the next one.
            Assert.Throws<COMException>(() => g_kgn.EjecutarSQL(new object[] { "SELECT 1" }, out lvarDataOut, out lstrError));
            // The second call succeeds and carries the login user, although the test never logs in
            // again; Servicio would fault without a login in the new session.
            Assert.Equal(0, g_kgn.EjecutarSQL(new object[] { "SELECT 1" }, out lvarDataOut, out lstrError));
            Assert.Equal("juan", ((object[])lvarDataOut)[0]);

            Reiniciar();
            int lintRecs;
            object lvarParams = new object[0], lvarOwner = null;
            // Unlike EjecutarSQL above, this first call after a restart is expected to succeed,
            // and the result echoes the command text.
            object[] lvarResult = (object[])g_kgn.AS_GetRecords("Otro", -1, out lintRecs, 0, "SELECT", ref lvarParams, ref lvarOwner);
            Assert.Equal("SELECT", lvarResult[1]);
        }

        [Fact]
        public void DisposeCierraElCanal()
        {
            // Calls after Dispose are expected to throw COMException. The class's own Dispose then
            // disposes the client a second time, which must not throw.
            g_kgn.Dispose();
            Assert.Throws<COMException>(() => g_kgn.BuscarFechaServidor());
        }
    }
}
