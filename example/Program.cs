// Does the desktop application's part: creates KGnUplog by its ProgId, points it at the
// application server (host and port from the arguments), logs in and calls each method once.
using System;
using System.Runtime.InteropServices;
using System.Text;
using KGnUplogBD;

/// <summary>
/// Calls each KGnUplog method once against a running server and prints one line per call, so a
/// failing call shows its message without stopping the calls after it.
/// </summary>
class Program
{
    /// <summary>
    /// Turns a result into text: object arrays recursively as "{a, b}", byte arrays decoded as
    /// UTF-8, DBNull as its name, anything else through Convert.ToString; for example {"a", 1}
    /// prints "{a, 1}".
    /// </summary>
    static string Show(object value)
    {
        var array = value as object[];
        if (array != null) { return "{" + string.Join(", ", Array.ConvertAll(array, Show)) + "}"; }
        var bytes = value as byte[];
        return bytes != null ? Encoding.UTF8.GetString(bytes) : value is DBNull ? "DBNull" : Convert.ToString(value);
    }

    /// <summary>
    /// Prints "name: result". Only a COMException is caught and printed; any other exception ends
    /// the program.
    /// </summary>
    static void Run(string name, Func<object> call)
    {
        try { Console.WriteLine(name + ": " + Show(call())); }
        catch (COMException e) { Console.WriteLine(name + ": COMException " + e.Message); }
    }

    static void Main(string[] args)
    {
        // Created late-bound through its registered ProgId, as a COM client would; the cast fails
        // unless the object is a KGnUplog.
        var app = (KGnUplog)Microsoft.VisualBasic.Interaction.CreateObject("KGnUplogBD.KGnUplog");
        // The default port "8090" is also the port AppServer.Main listens on when it gets no
        // argument.
        app.Set_Appserver(args.Length > 0 ? args[0] : "localhost", args.Length > 1 ? args[1] : "8090");
        // The lambdas below share these variables, so each out or ref call overwrites what the
        // previous one left in them.
        object output, owner = "owner", parameters = 5;
        string error;
        int count;
        Run("ProgramLogin", () => app.ProgramLogin(new object[] { "admin", "clave" }, out output, out error) + " " + Show(output) + " " + error);
        Run("Generic", () => app.Generic(new object[] { "a", 1 }, out output) + " " + Show(output));
        Run("BuscarFechaServidor", () => app.BuscarFechaServidor());
        Run("ActualizarSalidas", () => { app.ActualizarSalidas("NOM01"); return "done"; });
        Run("BuscarPathProgramaArreglo", () => { app.BuscarPathProgramaArreglo(new object[] { "NOM01", "NOM02" }, "p", "A", "admin", out output); return output; });
        Run("GenerarRMT", () => app.GenerarRMT(new object[] { "2026", "12" }));
        Run("AsignaEmpresa", () => { app.AsignaEmpresa(new object[] { "EMP1" }); return "done"; });
        Run("EjecutarSQL", () => app.EjecutarSQL(new object[] { "SELECT 1" }, out output, out error) + " " + Show(output) + " " + error);
        // Show(parameters) prints what the call left in parameters; the tests expect it to be
        // reset to "".
        Run("AS_GetRecords", () => Show(app.AS_GetRecords("dspEmpleados", -1, out count, 0, "SELECT * FROM EMPLEADOS", ref parameters, ref owner)) + " " + count + " Params=" + Show(parameters));
        Run("AS_GetParams", () => app.AS_GetParams("dspEmpleados", ref owner));
        Run("AS_GetProviderNames", () => app.AS_GetProviderNames());
        Run("AS_RowRequest", () => app.AS_RowRequest("dspEmpleados", "row1", 1, ref owner));
        Run("AS_DataRequest", () => app.AS_DataRequest("dspEmpleados", DBNull.Value));
        Run("AS_ApplyUpdates", () => Show(app.AS_ApplyUpdates("dspEmpleados", new byte[] { 1, 2 }, 0, out count, ref owner)) + " " + count);
        Run("AS_Execute", () => { object p = "x"; app.AS_Execute("dspEmpleados", "DELETE FROM T", ref p, ref owner); return p; });
        // An empty company code makes the server throw a FaultException, which the tests expect to
        // arrive here as a COMException.
        Run("Service fault", () => { app.AsignaEmpresa(new object[] { "" }); return "done"; });
        // After Dispose, further calls are expected to raise a COMException, as
        // DisposeClosesTheChannel checks.
        app.Dispose();
        Console.WriteLine("Disposed");
    }
}
