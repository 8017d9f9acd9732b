/*
 * Declares the COM-visible interface, with a fixed GUID, through which COM clients reach the
 * login, generic request, server date, program path, SQL and company calls; KNmRappa implements it
 * by forwarding each call to a remote service.
 */
using System;
using System.Runtime.InteropServices;

namespace KNmRappaBD
{
    [ComVisible(true)]
    [Guid("EE2D6176-8DB3-49DC-B1F3-1DD4A92F2D32")]
    public interface IKNmRappa
    {
        void Set_Appserver(string servidor, string puerto);

        int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);

        int Generic(object pDataIN, out object pDataOUT);

        DateTime BuscarFechaServidor();

        void ActualizarSalidas(string pStCodProg);

        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);

        int GenerarRMT(object pDataIN);

        void AsignaEmpresa(object pDataIN);

        int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);
    }
}
