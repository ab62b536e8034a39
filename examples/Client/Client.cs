// Plays the part of a COM client: Client.exe <server:port> <service> <user> <password>
using System;
using KNmPnndeBD;

class Client
{
    static int Main(string[] args)
    {
        using (var server = new KNmPnnde())
        {
            // Points the object at the host:port and service from the command line; the remote
            // calls below rely on it having run first.
            server.Set_Appserver(args[0], args[1]);

            object dataOut;
            string error;
            // A result of 1 means the login was refused, with the reason in error, and the program
            // then exits with 1.
            if (server.ProgramLogin(new object[] { args[2], args[3] }, out dataOut, out error) == 1)
            {
                Console.WriteLine("ProgramLogin: " + error);
                return 1;
            }
            Console.WriteLine("ProgramLogin: " + string.Join(", ", (object[])dataOut));

            server.AsignaEmpresa(new object[] { "01" });

            int recsOut;
            // Both are passed by ref, so they must be assigned first; ownerData comes back holding
            // what the server set.
            object prms = "x", ownerData = null;
            Console.WriteLine("AS_GetRecords: " + server.AS_GetRecords("dspClientes", -1, out recsOut, 0, "select * from clientes", ref prms, ref ownerData)
                + " (" + recsOut + " records, owner " + ownerData + ")");

            int result = server.EjecutarSQL(new object[] { "update salidas set estado = 1" }, out dataOut, out error);
            // dataOut is only read as an array when the result is 0; otherwise error holds the
            // text.
            Console.WriteLine("EjecutarSQL: " + result + " " + (result == 0 ? string.Join(", ", (object[])dataOut) : error));

            Console.WriteLine("BuscarFechaServidor: " + server.BuscarFechaServidor());
        }
        return 0;
    }
}
