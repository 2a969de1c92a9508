using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Text;
using Xunit;

namespace KNmPreadBD.Tests
{
    // Each test uses KNmPread as the COM client does, against a stand-in server of its own on a
    // free loopback port. A server per test, because Mono's net.tcp listener can drop a new
    // connection that arrives while it closes an earlier session, and the client then waits for
    // ever.
    public class KNmPreadTests : IDisposable
    {
        /// <summary>
        /// The exact fault text the server raises for a call before login; it must arrive unchanged
        /// as the COMException message.
        /// </summary>
        private const string NotLoggedIn = "La sesion no ha iniciado: llame primero ProgramLogin";
        /// <summary>
        /// Killed in Dispose unless it has already exited; the login test kills it early.
        /// </summary>
        private readonly Process server;
        private readonly KNmPread client = new KNmPread();
        /// <summary>
        /// Passed by ref to every provider call; no test checks what comes back in it.
        /// </summary>
        private object ownerData;

        public KNmPreadTests()
        {
            // Port 0 lets the system choose a free port; the probe is stopped at once so that the
            // server can bind that port.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            string port = ((IPEndPoint)probe.LocalEndpoint).Port.ToString();
            probe.Stop();
            string exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "KNmPreadWCF.exe");
            // The exe path is quoted so that a base directory with spaces stays one argument;
            // stdout is redirected so that the next line can wait on it.
            server = Process.Start(new ProcessStartInfo("mono", "\"" + exe + "\" 127.0.0.1 " + port) { UseShellExecute = false, RedirectStandardOutput = true });
            // ReadLine blocks until that line arrives, so the client never dials before the
            // endpoint is open.
            server.StandardOutput.ReadLine(); // its address, printed once it listens
            client.Set_Appserver("127.0.0.1", port);
        }

        public void Dispose()
        {
            client.Dispose();
            // Guards the case where a test has already killed the server.
            if (!server.HasExited)
                server.Kill();
        }

        /// <summary>
        /// Needs both user and password to be non-empty, or the server answers 1.
        /// </summary>
        private void Login()
        {
            object dataOut;
            string error;
            Assert.Equal(0, client.ProgramLogin(new object[] { "ana", "clave" }, out dataOut, out error));
        }

        /// <summary>
        /// The server splits the text on newlines and drops empty pieces; its null reply is
        /// expected as DBNull.Value on the client side.
        /// </summary>
        private void Store(string provider, string lines)
        {
            int errors;
            Assert.Equal(DBNull.Value, client.AS_ApplyUpdates(provider, Encoding.UTF8.GetBytes(lines), 0, out errors, ref ownerData));
            Assert.Equal(0, errors);
        }

        /// <summary>
        /// Count -1 asks for every match of commandText, with no limit.
        /// </summary>
        private string Read(string provider, string commandText, out int count)
        {
            object parameters = DBNull.Value;
            object records = client.AS_GetRecords(provider, -1, out count, 0, commandText, ref parameters, ref ownerData);
            Assert.Equal("", parameters);
            // Records come back as UTF-8 bytes, with the matching lines joined by newlines.
            return Encoding.UTF8.GetString((byte[])records);
        }

        [Fact]
        public void ProgramLogin_ReturnsTheUser_OrTheServersRefusal()
        {
            object dataOut;
            string error;
            // An empty password is refused with return value 1 and the server's text.
            Assert.Equal(1, client.ProgramLogin(new object[] { "ana", "" }, out dataOut, out error));
            Assert.Equal("Falta la clave", error);
            Assert.Equal(0, client.ProgramLogin(new object[] { "ana", "clave" }, out dataOut, out error));
            Assert.Equal(new object[] { "ana" }, (object[])dataOut);
            // WaitForExit makes sure no server is left to answer. The next login then fails
            // through the return value 1 and a timeout text, not through an exception.
            server.Kill();
            server.WaitForExit();
            Assert.Equal(1, client.ProgramLogin(new object[] { "ana", "clave" }, out dataOut, out error));
            Assert.Contains("timed out", error);
        }

        [Fact]
        public void AS_ApplyUpdates_ThenAS_GetRecords_ReadsTheRecordsBack()
        {
            Login();
            Store("Records", "uno\ndos");
            int count;
            // A null command text gets both stored records back, in the order they were stored.
            Assert.Equal("uno\ndos", Read("Records", null, out count));
            Assert.Equal(2, count);
        }

        [Fact]
        public void AS_GetProviderNames_ListsAStoredProvider()
        {
            Login();
            Store("Names", "uno");
            // Provider names come back as one string separated by ';'.
            Assert.Contains("Names", ((string)client.AS_GetProviderNames()).Split(';'));
        }

        [Fact]
        public void AS_GetParams_CountsTheProvidersRecords()
        {
            Login();
            Store("Params", "uno\ndos\ntres");
            // On this server AS_GetParams answers the provider's record count, 3 here.
            Assert.Equal(3, client.AS_GetParams("Params", ref ownerData));
        }

        [Fact]
        public void AS_DataRequest_SendsAnArray_AndDBNullAsOneEmptyItem()
        {
            Login();
            Assert.Equal("a,1", client.AS_DataRequest("Data", new object[] { "a", 1 }));
            // DBNull.Value reaches the server as an array with one empty item, which joins to "".
            Assert.Equal("", client.AS_DataRequest("Data", DBNull.Value));
        }

        [Fact]
        public void AS_RowRequest_ReturnsTheRecordAtTheRow()
        {
            Login();
            Store("Rows", "cero\nuno");
            // Rows are zero-based, so row 1 is the second line, "uno".
            Assert.Equal("uno", client.AS_RowRequest("Rows", 1, 0, ref ownerData));
        }

        [Fact]
        public void AS_Execute_HandsBackTheByRefParams()
        {
            Login();
            Store("Execute", "a1\nb\na2");
            object parameters = null;
            // The server removes every record containing "a" (a1 and a2) and hands the count 2
            // back through the ref argument, leaving only "b".
            client.AS_Execute("Execute", "a", ref parameters, ref ownerData);
            Assert.Equal(2, parameters);
            Assert.Equal(1, client.AS_GetParams("Execute", ref ownerData));
        }

        [Fact]
        public void Generic_SendsAnArray_AndDBNullAsOneEmptyItem()
        {
            Login();
            object dataOut;
            Assert.Equal(2, client.Generic(new object[] { "x", 2 }, out dataOut));
            Assert.Equal(new object[] { "x", 2 }, (object[])dataOut);
            // DBNull.Value becomes the one-item array { "" }, so the call returns length 1 and
            // echoes that array back.
            Assert.Equal(1, client.Generic(DBNull.Value, out dataOut));
            Assert.Equal(new object[] { "" }, (object[])dataOut);
        }

        [Fact]
        public void BuscarFechaServidor_ReturnsTheServersDate()
        {
            Login();
            // A minute either side tolerates the gap between the two clock reads.
            Assert.InRange(client.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
        }

        [Fact]
        public void ActualizarSalidas_GenerarRMT_AndAsignaEmpresa_ReachTheServer()
        {
            Login();
            int count;
            // Each of these three calls stores its value under a provider named after the
            // operation, so Read with that name and value finds it.
            client.ActualizarSalidas("PRG1");
            Assert.Equal("PRG1", Read("ActualizarSalidas", "PRG1", out count));
            Assert.Equal(0, client.GenerarRMT(new object[] { "RMT1" }));
            Assert.Equal("RMT1", Read("GenerarRMT", "RMT1", out count));
            client.AsignaEmpresa(new object[] { "EMP1" });
            Assert.Equal("EMP1", Read("AsignaEmpresa", "EMP1", out count));
        }

        [Fact]
        public void BuscarPathProgramaArreglo_ReturnsAPathPerProgram()
        {
            Login();
            object paths;
            client.BuscarPathProgramaArreglo(new object[] { "P1", "P2" }, "x=1", "ADM", "ana", out paths);
            // Each program becomes pStTipUsua/pStCodUsua/program/pStParams, joined with '/'.
            Assert.Equal(new object[] { "ADM/ana/P1/x=1", "ADM/ana/P2/x=1" }, (object[])paths);
        }

        [Fact]
        public void EjecutarSQL_ReturnsTheServersResult_AndItsErrorText()
        {
            Login();
            object dataOut;
            string error;
            Assert.Equal(0, client.EjecutarSQL(new object[] { "SELECT 1" }, out dataOut, out error));
            Assert.Equal(new object[] { "SELECT 1" }, (object[])dataOut);
            // An empty statement is refused with 1 and the server's message, not with an
            // exception.
            Assert.Equal(1, client.EjecutarSQL(new object[] { "" }, out dataOut, out error));
            Assert.Equal("La sentencia SQL esta vacia", error);
        }

        [Fact]
        public void Dispose_DoesNothingWithoutAChannel_AndClosesTheChannel()
        {
            // Disposing a client that never connected must not throw.
            new KNmPread().Dispose();
            Login();
            client.Dispose();
            // After Dispose the channel is closed, so any further call throws COMException.
            Assert.Throws<COMException>(() => client.BuscarFechaServidor());
        }

        [Fact]
        public void ServiceFaults_ReachTheCallerAsCOMExceptions_WithTheirText()
        {
            // Without a login the server faults, and the fault text becomes the exception message.
            Assert.Equal(NotLoggedIn, Assert.Throws<COMException>(() => client.AS_GetProviderNames()).Message);
            object dataOut;
            Assert.Equal(NotLoggedIn, Assert.Throws<COMException>(() => client.Generic(DBNull.Value, out dataOut)).Message);
        }

        [Fact]
        public void AValueThatIsNotAnArray_EndsInACOMException()
        {
            object dataOut;
            string error;
            // A plain string where an object array is expected ends in COMException rather than an
            // error code.
            Assert.Throws<COMException>(() => client.ProgramLogin("ana", out dataOut, out error));
        }
    }
}
