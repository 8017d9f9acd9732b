namespace KNmRappaBD.ServiceReference
{
    [System.CodeDom.Compiler.GeneratedCode("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContract(Namespace = "http://kactus", ConfigurationName = "ServiceReference.IKNmRappaWCF", SessionMode = System.ServiceModel.SessionMode.Required)]
    public interface IKNmRappaWCF
    {
        [System.ServiceModel.OperationContract(Action = "http://kactus/IKNmRappaWCF/AS_ApplyUpdates", ReplyAction = "http://kactus/IKNmRappaWCF/AS_ApplyUpdatesResponse")]
        [System.ServiceModel.ServiceKnownType(typeof(object[]))]
        object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData);

        [System.ServiceModel.OperationContract(Action = "http://kactus/IKNmRappaWCF/AS_GetRecords", ReplyAction = "http://kactus/IKNmRappaWCF/AS_GetRecordsResponse")]
        [System.ServiceModel.ServiceKnownType(typeof(object[]))]
        object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData);

        [System.ServiceModel.OperationContract(Action = "http://kactus/IKNmRappaWCF/AS_DataRequest", ReplyAction = "http://kactus/IKNmRappaWCF/AS_DataRequestResponse")]
        [System.ServiceModel.ServiceKnownType(typeof(object[]))]
        object AS_DataRequest(string ProviderName, object[] Data);

        [System.ServiceModel.OperationContract(Action = "http://kactus/IKNmRappaWCF/AS_GetProviderNames", ReplyAction = "http://kactus/IKNmRappaWCF/AS_GetProviderNamesResponse")]
        object AS_GetProviderNames();

        [System.ServiceModel.OperationContract(Action = "http://kactus/IKNmRappaWCF/AS_GetParams", ReplyAction = "http://kactus/IKNmRappaWCF/AS_GetParamsResponse")]
        [System.ServiceModel.ServiceKnownType(typeof(object[]))]
        object AS_GetParams(string ProviderName, ref object OwnerData);

        [System.ServiceModel.OperationContract(Action = "http://kactus/IKNmRappaWCF/AS_RowRequest", ReplyAction = "http://kactus/IKNmRappaWCF/AS_RowRequestResponse")]
        [System.ServiceModel.ServiceKnownType(typeof(object[]))]
        object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData);

        [System.ServiceModel.OperationContract(Action = "http://kactus/IKNmRappaWCF/AS_Execute", ReplyAction = "http://kactus/IKNmRappaWCF/AS_ExecuteResponse")]
        [System.ServiceModel.ServiceKnownType(typeof(object[]))]
        void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData);

        [System.ServiceModel.OperationContract(Action = "http://kactus/IKNmRappaWCF/ProgramLogin", ReplyAction = "http://kactus/IKNmRappaWCF/ProgramLoginResponse")]
        [System.ServiceModel.ServiceKnownType(typeof(object[]))]
        int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError);

        [System.ServiceModel.OperationContract(Action = "http://kactus/IKNmRappaWCF/Generic", ReplyAction = "http://kactus/IKNmRappaWCF/GenericResponse")]
        [System.ServiceModel.ServiceKnownType(typeof(object[]))]
        int Generic(object[] pDataIN, out object[] pDataOUT);

        [System.ServiceModel.OperationContract(Action = "http://kactus/IKNmRappaWCF/BuscarFechaServidor", ReplyAction = "http://kactus/IKNmRappaWCF/BuscarFechaServidorResponse")]
        System.DateTime BuscarFechaServidor();

        [System.ServiceModel.OperationContract(Action = "http://kactus/IKNmRappaWCF/ActualizarSalidas", ReplyAction = "http://kactus/IKNmRappaWCF/ActualizarSalidasResponse")]
        void ActualizarSalidas(string pStCodProg);

        [System.ServiceModel.OperationContract(Action = "http://kactus/IKNmRappaWCF/BuscarPathProgramaArreglo", ReplyAction = "http://kactus/IKNmRappaWCF/BuscarPathProgramaArregloResponse")]
        [System.ServiceModel.ServiceKnownType(typeof(object[]))]
        void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT);

        [System.ServiceModel.OperationContract(Action = "http://kactus/IKNmRappaWCF/GenerarRMT", ReplyAction = "http://kactus/IKNmRappaWCF/GenerarRMTResponse")]
        [System.ServiceModel.ServiceKnownType(typeof(object[]))]
        int GenerarRMT(object[] pDataIN);

        [System.ServiceModel.OperationContract(Action = "http://kactus/IKNmRappaWCF/AsignaEmpresa", ReplyAction = "http://kactus/IKNmRappaWCF/AsignaEmpresaResponse")]
        [System.ServiceModel.ServiceKnownType(typeof(object[]))]
        void AsignaEmpresa(object[] pDataIN);

        [System.ServiceModel.OperationContract(Action = "http://kactus/IKNmRappaWCF/EjecutarSQL", ReplyAction = "http://kactus/IKNmRappaWCF/EjecutarSQLResponse")]
        [System.ServiceModel.ServiceKnownType(typeof(object[]))]
        int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError);
    }
}
