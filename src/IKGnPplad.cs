/*
 * Declares the members that COM clients can call by this interface's fixed GUID. KGnPplad
 * implements every member by forwarding it to the remote service.
 */
using System;
using System.Runtime.InteropServices;

namespace KGnPpladBD
{
    [Guid("C47099BF-54F3-474B-A7CA-C121A8813B9F")]
    [ComVisible(true)]
    public interface IKGnPplad
    {
        /// <summary>
        /// Must come before any other member, because it creates the channel that the others use.
        /// </summary>
        void Set_Appserver(string pStServidor, string pStPuerto);

        int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);

        int Generic(object pDataIN, out object pDataOUT);


        DateTime BuscarFechaServidor();

        void ActualizarSalidas(string pStCodProg);

        void BuscarPathProgramaArreglo(Object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out Object pDataOUT);

        int GenerarRMT(Object pDataIN);

       

        void AsignaEmpresa(Object pDataIN);

       int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);
    }

   
}
