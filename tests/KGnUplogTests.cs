/*
 * Exercises KGnUplog's COM surface end to end: each test calls methods on the COM object, then
 * checks the return values, the out and ref arguments, and the call log the server printed. xUnit
 * builds a new instance for each test, so every test gets its own port, host, COM object and
 * captured console. The restart helpers close the host while KGnUplog still holds a channel to it.
 * The next call then fails, which drives the tests of the replayed login and of the inactivity
 * message.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.ServiceModel;
using System.Text;
using KGnUplogBD;
using Xunit;

// Every test hosts the stand-in application server on a free local port and creates KGnUplog by
// its ProgId, as the desktop application does. The stand-in prints each call it receives, which
// the tests read back from the console.
public class KGnUplogTests : IDisposable
{
    /// <summary>
    /// Timeout failures that are not retried are expected to carry this text after the exception's
    /// type name.
    /// </summary>
    private const string Inactivity = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";
    private readonly int port;
    private ServiceHost server;
    private readonly KGnUplog app;
    private readonly StringWriter received = new StringWriter();
    private readonly TextWriter console = Console.Out;
    /// <summary>
    /// owner is passed as OwnerData by ref; AS_GetParams is expected to echo its starting value
    /// "owner".
    /// </summary>
    private object output, owner = "owner";
    private string error;
    private int count;

    public KGnUplogTests()
    {
        // Binding to port 0 lets the OS choose a free port. The listener is stopped so that
        // ServiceHost can bind the same port.
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        server = StandIn.AppServer.Start(port);
        // Redirected only after the host is open, so received holds just the Log lines written for
        // calls.
        Console.SetOut(received);
        app = (KGnUplog)Microsoft.VisualBasic.Interaction.CreateObject("KGnUplogBD.KGnUplog");
        app.Set_Appserver("localhost", port.ToString());
    }

    public void Dispose()
    {
        Console.SetOut(console);
        // Abort drops the host and its open channels without waiting, unlike the Close used in
        // RestartServer.
        server.Abort();
    }

    private void RestartServer()
    {
        // The new host listens on the same port, but KGnUplog's existing channel belonged to the
        // closed host, so its next call fails.
        server.Close();
        server = StandIn.AppServer.Start(port);
    }

    // Logs in again on a new channel, as the user does after the inactivity message.
    private void LogInAndRestartServer()
    {
        // Set_Appserver is called again so that the login goes over a new channel and succeeds
        // before the restart.
        app.Set_Appserver("localhost", port.ToString());
        app.ProgramLogin(new object[] { "admin" }, out output, out error);
        RestartServer();
    }

    private object GetRecords(string commandText, object parameters)
    {
        var packet = (byte[])app.AS_GetRecords("dspEmpleados", -1, out count, 0, commandText, ref parameters, ref owner);
        // The server never assigns Params in AS_GetRecords, so this reset to "" must come from
        // KGnUplog itself.
        Assert.Equal("", parameters);
        // The packet is provider|command|params as the server builds it; for example "SELECT 1"
        // with 5 gives "dspEmpleados|SELECT 1|{5}", and count is appended after a space.
        return Encoding.UTF8.GetString(packet) + " " + count;
    }

    [Fact]
    public void DisposeClosesTheChannel()
    {
        // The first call proves the channel works; the server returns the array's length, 0.
        Assert.Equal(0, app.GenerarRMT(new object[0]));
        app.Dispose();
        var e = Assert.Throws<COMException>(() => app.GenerarRMT(new object[0]));
        // The COMException's message is expected to begin with the type name of the underlying
        // exception.
        Assert.StartsWith("System.ObjectDisposedException", e.Message);
    }

    [Fact]
    public void ProgramLoginReturnsTheServiceAnswer()
    {
        Assert.Equal(0, app.ProgramLogin(new object[] { "admin", "clave" }, out output, out error));
        Assert.Equal(new object[] { "admin", "clave" }, output);
        Assert.Equal("", error);
    }

    [Fact]
    public void ProgramLoginAfterTheServerStopsReturnsZeroAndTheExceptionText()
    {
        // This first call opens the channel before the server goes away.
        app.ActualizarSalidas("NOM01");
        server.Close();
        // Here a failed login returns 0 instead of throwing, with output set to 0 and error
        // holding the exception text.
        Assert.Equal(0, app.ProgramLogin(new object[] { "admin" }, out output, out error));
        Assert.Equal(0, output);
        Assert.NotEmpty(error);
    }

    [Fact]
    public void GenericSendsTheArrayAndDBNullAsOneEmptyString()
    {
        Assert.Equal(2, app.Generic(new object[] { "a", 1 }, out output));
        Assert.Equal(new object[] { "a", 1 }, output);
        // DBNull is expected to be sent as a one-element array holding "", so the server returns
        // length 1. A plain string is rejected with an InvalidCastException rather than a
        // COMException.
        Assert.Equal(1, app.Generic(DBNull.Value, out output));
        Assert.Equal(new object[] { "" }, output);
        Assert.Throws<InvalidCastException>(() => app.Generic("a", out output));
    }

    [Fact]
    public void BuscarFechaServidorReturnsTheServerClock()
    {
        Assert.InRange(app.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
    }

    [Fact]
    public void ActualizarSalidasReachesTheServer()
    {
        app.ActualizarSalidas("NOM01");
        Assert.Contains("ActualizarSalidas {NOM01}", received.ToString());
    }

    [Fact]
    public void BuscarPathProgramaArregloReturnsThePaths()
    {
        app.BuscarPathProgramaArreglo(new object[] { "NOM01" }, "p", "A", "admin", out output);
        Assert.Equal(new object[] { "admin/NOM01" }, output);
        var e = Assert.Throws<COMException>(() => app.BuscarPathProgramaArreglo("NOM01", "p", "A", "admin", out output));
        // This message has two spaces after the type name, the same separator the EjecutarSQL
        // timeout message uses below.
        Assert.StartsWith("System.InvalidCastException  ", e.Message);
    }

    [Fact]
    public void GenerarRMTReturnsTheServiceCode()
    {
        Assert.Equal(3, app.GenerarRMT(new object[] { "2026", "12", "A" }));
    }

    [Fact]
    public void AsignaEmpresaReachesTheServerAndItsFaultBecomesACOMException()
    {
        app.AsignaEmpresa(new object[] { "EMP1" });
        Assert.Contains("AsignaEmpresa {EMP1}", received.ToString());
        var e = Assert.Throws<COMException>(() => app.AsignaEmpresa(new object[] { "" }));
        // The fault's text becomes the COMException message unchanged, with no type name in front.
        Assert.Equal("Empresa no indicada", e.Message);
    }

    [Fact]
    public void EjecutarSQLReturnsCodeOutputAndError()
    {
        Assert.Equal(1, app.EjecutarSQL(new object[] { "SELECT 1" }, out output, out error));
        Assert.Equal(new object[] { "SELECT 1" }, output);
        Assert.Equal("", error);
    }

    [Fact]
    public void GetRecordsSendsCommandTextAndParamsThenResetsParams()
    {
        Assert.Equal("dspEmpleados|SELECT 1|{5} 1", GetRecords("SELECT 1", 5));
        Assert.Equal("dspEmpleados||{} 1", GetRecords(null, DBNull.Value));
        Assert.Equal("dspEmpleados||{1, 2} 2", GetRecords(null, new object[] { 1, 2 }));
    }

    [Fact]
    public void ProviderReadsReturnTheServiceAnswers()
    {
        Assert.Equal("dspEmpleados:owner", app.AS_GetParams("dspEmpleados", ref owner));
        // The AS_GetParams call above put dspEmpleados in the provider list. That list lives in
        // the AppServer instance, which under WCF's default per-session instancing serves this one
        // channel.
        Assert.Equal("dspEmpleados", app.AS_GetProviderNames());
        Assert.Equal("row", app.AS_RowRequest("dspEmpleados", "row", 1, ref owner));
        Assert.Equal("{a, 1}", app.AS_DataRequest("dspEmpleados", new object[] { "a", 1 }));
        Assert.Equal("{}", app.AS_DataRequest("dspEmpleados", DBNull.Value));
        // The log line shows that DBNull was sent as an empty array.
        Assert.Contains("AS_DataRequest {dspEmpleados, {}}", received.ToString());
        Assert.Throws<InvalidCastException>(() => app.AS_DataRequest("dspEmpleados", "a"));
    }

    [Fact]
    public void ApplyUpdatesNullResultComesBackAsDBNull()
    {
        // The server returns null; the caller is expected to see DBNull.Value instead.
        Assert.Equal(DBNull.Value, app.AS_ApplyUpdates("dspEmpleados", new byte[] { 1 }, 0, out count, ref owner));
        Assert.Equal(0, count);
    }

    [Fact]
    public void ExecuteReturnsTheParamsTheServiceSet()
    {
        object parameters = "x";
        app.AS_Execute("dspEmpleados", "DELETE FROM T", ref parameters, ref owner);
        Assert.Equal("DELETE FROM T", parameters);
    }

    [Fact]
    public void CallsAfterAServerRestartReplayTheLoginAndRetryOnce()
    {
        app.ProgramLogin(new object[] { "admin" }, out output, out error);
        RestartServer();
        Assert.Equal("dspEmpleados|SELECT 1|{5} 1", GetRecords("SELECT 1", 5));
        // The log must show the original login, then the replayed login, then AS_GetRecords. The
        // first AS_GetRecords attempt failed on the closed channel and never reached the server.
        Assert.Matches("ProgramLogin {admin}\\s+ProgramLogin {admin}\\s+AS_GetRecords ", received.ToString());
    }

    [Fact]
    public void TimeoutsThatAreNotRetriedRaiseTheInactivityMessage()
    {
        // Each case restarts the host so that the call times out. These three methods are not
        // retried, so the message is the type name plus Inactivity; EjecutarSQL puts two spaces
        // between them.
        LogInAndRestartServer();
        var e = Assert.Throws<COMException>(() => app.AS_GetParams("dspEmpleados", ref owner));
        Assert.Equal("System.TimeoutException" + Inactivity, e.Message);
        LogInAndRestartServer();
        e = Assert.Throws<COMException>(() => app.EjecutarSQL(new object[] { "INSERT" }, out output, out error));
        Assert.Equal("System.TimeoutException  " + Inactivity, e.Message);
        LogInAndRestartServer();
        e = Assert.Throws<COMException>(() => app.AS_ApplyUpdates("dspEmpleados", new byte[] { 1 }, 0, out count, ref owner));
        Assert.Equal("System.TimeoutException" + Inactivity, e.Message);
    }

    [Fact]
    public void ReplayedLoginThatReturnsOneRaisesTheServiceError()
    {
        // An empty user name makes the server return 1 with "Usuario no indicado". Replaying that
        // login after the restart makes GetRecords throw with that text.
        app.ProgramLogin(new object[] { "" }, out output, out error);
        RestartServer();
        var e = Assert.Throws<COMException>(() => GetRecords("SELECT 1", 5));
        Assert.Equal("Usuario no indicado", e.Message);
    }
}
