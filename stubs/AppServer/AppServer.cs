// Plain stand-in for the WCF application server that KNmPnnde calls through IAppServerService.
// The real server is a separate program that is not available here. This one keeps a user and a
// company for each session and answers from the call's own input; it runs no SQL and checks no
// password. Run as: AppServer.exe net.tcp://localhost:8090/KNmPnndeWCF
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using KNmPnndeBD.ServiceReference;

namespace AppServer
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class AppServerService : IAppServerService
    {
        string user, company;
        readonly List<string> providers = new List<string>();

        static void Main(string[] args)
        {
            var host = new ServiceHost(typeof(AppServerService));
            host.AddServiceEndpoint(typeof(IAppServerService), new NetTcpBinding(SecurityMode.None), args[0]);
            host.Open();
            Console.WriteLine("listening on " + args[0]);
            Thread.Sleep(Timeout.Infinite);
        }

        void LoggedIn()
        {
            if (user == null) throw new FaultException("Debe ingresar primero");
        }

        string Provider(string name)
        {
            LoggedIn();
            if (!providers.Contains(name)) providers.Add(name);
            return name;
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            pDataOUT = null;
            pStError = null;
            if (pDataIN == null || pDataIN.Length < 2 || string.IsNullOrEmpty(pDataIN[0] as string) || string.IsNullOrEmpty(pDataIN[1] as string))
            {
                pStError = "Usuario o clave vacíos";
                return 1;
            }
            user = (string)pDataIN[0];
            pDataOUT = new object[] { user };
            return 0;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            LoggedIn();
            company = Convert.ToString(pDataIN[0]);
        }

        public DateTime BuscarFechaServidor()
        {
            LoggedIn();
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            LoggedIn();
            Console.WriteLine(user + ": ActualizarSalidas " + pStCodProg);
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            LoggedIn();
            pDataOUT = new object[] { user, company }.Concat(pDataIN).ToArray();
            return pDataIN.Length;
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            LoggedIn();
            pDataOUT = null;
            pStError = null;
            if (string.IsNullOrEmpty(Convert.ToString(pDataIN[0])))
            {
                pStError = "Sentencia vacía";
                return 1;
            }
            pDataOUT = new object[] { user }.Concat(pDataIN).ToArray();
            return 0;
        }

        public int GenerarRMT(object[] pDataIN)
        {
            LoggedIn();
            return pDataIN.Length;
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            LoggedIn();
            pDataOUT = pArrPrograma.Select(p => (object)(p + ".exe " + pStParams + " " + pStTipUsua + " " + pStCodUsua)).ToArray();
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            Provider(ProviderName);
            RecsOut = Params.Length;
            OwnerData = user;
            return ProviderName + "|" + CommandText + "|" + string.Join(",", Params);
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            Provider(ProviderName);
            ErrorCount = 0;
            return null;
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Provider(ProviderName);
            if (string.IsNullOrEmpty(CommandText)) throw new FaultException("Comando vacío");
            Console.WriteLine(user + ": AS_Execute " + ProviderName + " " + CommandText + " " + Params);
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            return Provider(ProviderName) + "|" + string.Join(",", Data);
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            return Provider(ProviderName) + "|" + OwnerData;
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            return Provider(ProviderName) + "|" + Row + "|" + RequestType + "|" + OwnerData;
        }

        public object AS_GetProviderNames()
        {
            LoggedIn();
            return string.Join(",", providers);
        }
    }
}
