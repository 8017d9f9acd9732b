// Stand-in for the Kactus application server, the WCF service behind IKNmRappaWCF, which can't be had here.
// Usage: KNmRappaServer.exe PORT; it listens on net.tcp://localhost:PORT/IKNmRappaWCF until it is stopped.
// Every answer is made from what the call brings; each session keeps its user, company and providers.
using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.Threading;
using KNmRappaBD.ServiceReference;

namespace KNmRappaServer
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class KNmRappaServer : IKNmRappaWCF
    {
        private string usuario = "";
        private string empresa = "";
        private readonly Dictionary<string, object> paquetes = new Dictionary<string, object>();
        private readonly Dictionary<string, object> parametros = new Dictionary<string, object>();

        public static void Main(string[] args)
        {
            string direccion = "net.tcp://localhost:" + args[0] + "/IKNmRappaWCF";
            ServiceHost host = new ServiceHost(typeof(KNmRappaServer));
            host.AddServiceEndpoint(typeof(IKNmRappaWCF), new NetTcpBinding(SecurityMode.Transport), direccion);
            host.Open();
            Console.WriteLine("Escuchando en " + direccion);
            Thread.Sleep(Timeout.Infinite);
        }

        private static void Registra(string llamada)
        {
            Console.WriteLine(llamada);
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            Registra("AS_ApplyUpdates " + ProviderName);
            paquetes[ProviderName] = Delta;
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            Registra("AS_GetRecords " + ProviderName);
            object paquete;
            if (paquetes.TryGetValue(ProviderName, out paquete))
            {
                RecsOut = 1;
                return paquete;
            }
            RecsOut = 0;
            return new byte[0];
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            Registra("AS_DataRequest " + ProviderName);
            return string.Join(",", Data);
        }

        public object AS_GetProviderNames()
        {
            Registra("AS_GetProviderNames");
            return string.Join(",", paquetes.Keys);
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            Registra("AS_GetParams " + ProviderName);
            object valor;
            parametros.TryGetValue(ProviderName, out valor);
            return valor;
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            Registra("AS_RowRequest " + ProviderName);
            return Row;
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Registra("AS_Execute " + ProviderName);
            if (string.IsNullOrEmpty(CommandText))
            {
                throw new FaultException("No hay comando para " + ProviderName);
            }
            parametros[ProviderName] = Params;
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Registra("ProgramLogin " + pDataIN[0]);
            if (string.IsNullOrEmpty(pDataIN[0] as string) || string.IsNullOrEmpty(pDataIN[1] as string))
            {
                pDataOUT = new object[0];
                pStError = "Usuario o clave vacíos";
                return 1;
            }
            usuario = (string)pDataIN[0];
            pDataOUT = new object[] { usuario };
            pStError = "";
            return 0;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            Registra("Generic");
            pDataOUT = pDataIN;
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            Registra("BuscarFechaServidor");
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Registra("ActualizarSalidas " + pStCodProg);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            Registra("BuscarPathProgramaArreglo " + pStCodUsua);
            pDataOUT = new object[pArrPrograma.Length];
            for (int i = 0; i < pArrPrograma.Length; i++)
            {
                pDataOUT[i] = pArrPrograma[i] + ".exe " + pStParams;
            }
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Registra("GenerarRMT");
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Registra("AsignaEmpresa " + pDataIN[0]);
            empresa = (string)pDataIN[0];
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Registra("EjecutarSQL " + pDataIN[0]);
            if (string.IsNullOrEmpty(pDataIN[0] as string))
            {
                pDataOUT = new object[0];
                pStError = "No hay sentencia SQL";
                return 1;
            }
            pDataOUT = new object[] { usuario, empresa, pDataIN[0] };
            pStError = "";
            return 0;
        }
    }
}
