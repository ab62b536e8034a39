using System;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using KNmPnndeBD;
using Xunit;

namespace KNmPnndeBD.Tests
{
    /// <summary>
    /// Runs KNmPnnde as a COM client would, against the stand-in server in a process of its own.
    /// </summary>
    public class KNmPnndeTests : IDisposable
    {
        readonly int port;
        Process server;

        public KNmPnndeTests()
        {
            // Port 0 lets the OS pick a free port, and the listener is stopped at once so the
            // server can bind that port.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            StartServer();
        }

        void StartServer()
        {
            server = Process.Start(new ProcessStartInfo("mono", "AppServer.exe net.tcp://localhost:" + port + "/KNmPnndeWCF")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory
            });
            string line;
            // Skips output until the line the server prints after host.Open, so no test calls
            // before the endpoint is open; if the process ends first, line is null and the assert
            // fails.
            while ((line = server.StandardOutput.ReadLine()) != null && !line.StartsWith("listening")) { }
            Assert.NotNull(line);
        }

        public void Dispose()
        {
            StopServer();
        }

        void StopServer()
        {
            // Waiting for exit frees the port before StartServer runs again in the restart test.
            server.Kill();
            server.WaitForExit();
        }

        KNmPnnde Connect(string user = null)
        {
            var client = new KNmPnnde();
            client.Set_Appserver("localhost:" + port, "KNmPnndeWCF");
            if (user != null)
            {
                object dataOut;
                string error;
                Assert.Equal(0, client.ProgramLogin(new object[] { user, "clave" }, out dataOut, out error));
            }
            return client;
        }

        [Fact]
        public void ProgramLogin_RefusesEmptyPasswordAndAcceptsUser()
        {
            using (var client = Connect())
            {
                object dataOut;
                string error;
                Assert.Equal(1, client.ProgramLogin(new object[] { "ana", "" }, out dataOut, out error));
                Assert.Equal("Usuario o clave vacíos", error);
                Assert.Equal(0, client.ProgramLogin(new object[] { "ana", "clave" }, out dataOut, out error));
                Assert.Equal(new object[] { "ana" }, (object[])dataOut);
            }
        }

        [Fact]
        public void AS_GetRecords_WrapsParamsAndResetsThem()
        {
            using (var client = Connect("ana"))
            {
                int recsOut;
                object ownerData = null;
                // DBNull reaches the server as one element that prints as empty, so recsOut is 1
                // and the result ends in "|".
                object prms = DBNull.Value;
                Assert.Equal("dsp|select 1|", client.AS_GetRecords("dsp", -1, out recsOut, 0, "select 1", ref prms, ref ownerData));
                Assert.Equal(1, recsOut);
                // The client leaves prms as an empty string after the call, whatever it held
                // before.
                Assert.Equal("", prms);
                prms = "x";
                Assert.Equal("dsp|select 1|x", client.AS_GetRecords("dsp", -1, out recsOut, 0, "select 1", ref prms, ref ownerData));
                Assert.Equal("", prms);
                Assert.Equal(1, recsOut);
                Assert.Equal("ana", ownerData);
                // The session records each provider name once, so the two calls list "dsp" a
                // single time.
                Assert.Equal("dsp", client.AS_GetProviderNames());
            }
        }

        [Fact]
        public void Save_NullBecomesDBNullAndFaultBecomesCOMException()
        {
            using (var client = Connect("ana"))
            {
                int errorCount;
                object ownerData = null, prms = "";
                Assert.Equal(DBNull.Value, client.AS_ApplyUpdates("dsp", "delta", 0, out errorCount, ref ownerData));
                Assert.Equal(0, errorCount);
                // An empty command makes the server throw a FaultException, which the client
                // rethrows as a COMException with the same message.
                var e = Assert.Throws<COMException>(() => client.AS_Execute("dsp", "", ref prms, ref ownerData));
                Assert.Equal("Comando vacío", e.Message);
            }
        }

        [Fact]
        public void Procedures_ReachTheSessionOnTheServer()
        {
            using (var client = Connect("ana"))
            {
                client.AsignaEmpresa(new object[] { "01" });
                object dataOut;
                // DBNull is sent as one empty element, so the server returns a length of 1, with
                // the user and company put in front.
                Assert.Equal(1, client.Generic(DBNull.Value, out dataOut));
                Assert.Equal(new object[] { "ana", "01", "" }, (object[])dataOut);

                string error;
                Assert.Equal(1, client.EjecutarSQL(new object[] { "" }, out dataOut, out error));
                Assert.Equal("Sentencia vacía", error);

                // Server and test share a machine, so a one-minute window around the local time is
                // allowed.
                Assert.InRange(client.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
            }
        }

        [Fact]
        public void CallBeforeLogin_ThrowsServerText()
        {
            using (var client = Connect())
            {
                // With no login, every server method that checks the session faults with this
                // text.
                Assert.Equal("Debe ingresar primero", Assert.Throws<COMException>(() => client.BuscarFechaServidor()).Message);
            }
        }

        [Fact]
        public void AfterServerRestart_ReplaysLoginAndSendsNoWriteTwice()
        {
            using (var reader = Connect("ana"))
            using (var saver = Connect("ana"))
            using (var sql = Connect("ana"))
            {
                // The restart drops the three sessions on the server, while the clients keep their
                // objects.
                StopServer();
                StartServer();
                int recsOut, errorCount;
                object ownerData = null, prms = "x", dataOut;
                string error;
                // The read succeeds on the first try, and ownerData is the user again, so the
                // client logged in anew before it retried.
                Assert.Equal("dsp|select 1|x", reader.AS_GetRecords("dsp", -1, out recsOut, 0, "select 1", ref prms, ref ownerData));
                Assert.Equal("ana", ownerData);

                // Mono reports the lost connection as a timeout, after which a write may have run on the server.
                Assert.EndsWith("ingrese nuevamente", Assert.Throws<COMException>(() => saver.AS_ApplyUpdates("dsp", "delta", 0, out errorCount, ref ownerData)).Message);
                Assert.EndsWith("ingrese nuevamente", Assert.Throws<COMException>(() => sql.EjecutarSQL(new object[] { "select 1" }, out dataOut, out error)).Message);
                // A second call of each write goes through, so only the first write after the
                // restart fails.
                Assert.Equal(DBNull.Value, saver.AS_ApplyUpdates("dsp", "delta", 0, out errorCount, ref ownerData));
                Assert.Equal(0, sql.EjecutarSQL(new object[] { "select 1" }, out dataOut, out error));
                Assert.Equal(new object[] { "ana", "select 1" }, (object[])dataOut);
            }
        }

        [Fact]
        public void Dispose_ClosesChannelAndIgnoresUnconnected()
        {
            var client = Connect("ana");
            client.Dispose();
            Assert.Throws<COMException>(() => client.BuscarFechaServidor());
            // Disposing a client that was never given a server must not throw.
            new KNmPnnde().Dispose();
        }
    }
}
