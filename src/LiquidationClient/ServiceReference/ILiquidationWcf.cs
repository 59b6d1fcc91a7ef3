using System;
using System.ServiceModel;

namespace LiquidationClient.ServiceReference
{    
    [System.CodeDom.Compiler.GeneratedCode("System.ServiceModel", "4.0.0.0")]
    [ServiceContract(Namespace = "http://kactus", ConfigurationName = "ServiceReference.IKNmLiqctWCF", SessionMode = SessionMode.Required)] // Se requiere para controlar la Sesion en : Ini, Disp y MultiplesLlamadosMetodos.
    public interface ILiquidationWcf
    {
        [OperationContract(Action = "http://kactus/IKNmLiqctWCF/AS_ApplyUpdates", ReplyAction = "http://kactus/IKNmLiqctWCF/AS_ApplyUpdatesResponse")]
        [ServiceKnownType(typeof(object[]))]
        object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData);
        [OperationContract(Action = "http://kactus/IKNmLiqctWCF/AS_GetRecords", ReplyAction = "http://kactus/IKNmLiqctWCF/AS_GetRecordsResponse")]
        [ServiceKnownType(typeof(object[]))]
        object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData);
        [OperationContract(Action = "http://kactus/IKNmLiqctWCF/AS_DataRequest", ReplyAction = "http://kactus/IKNmLiqctWCF/AS_DataRequestResponse")]
        [ServiceKnownType(typeof(object[]))]
        object AS_DataRequest(string ProviderName, object[] Data);
        [OperationContract(Action = "http://kactus/IKNmLiqctWCF/AS_GetProviderNames", ReplyAction = "http://kactus/IKNmLiqctWCF/AS_GetProviderNamesResponse")]
        object AS_GetProviderNames();
        [OperationContract(Action = "http://kactus/IKNmLiqctWCF/AS_GetParams", ReplyAction = "http://kactus/IKNmLiqctWCF/AS_GetParamsResponse")]
        [ServiceKnownType(typeof(object[]))]
        object AS_GetParams(string ProviderName, ref object OwnerData);
        [OperationContract(Action = "http://kactus/IKNmLiqctWCF/AS_RowRequest", ReplyAction = "http://kactus/IKNmLiqctWCF/AS_RowRequestResponse")]
        [ServiceKnownType(typeof(object[]))]
        object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData);
        [OperationContract(Action = "http://kactus/IKNmLiqctWCF/AS_Execute", ReplyAction = "http://kactus/IKNmLiqctWCF/AS_ExecuteResponse")]
        [ServiceKnownType(typeof(object[]))]
        void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData);
        [OperationContract(Action = "http://kactus/IKNmLiqctWCF/ProgramLogin", ReplyAction = "http://kactus/IKNmLiqctWCF/ProgramLoginResponse")]
        [ServiceKnownType(typeof(object[]))]
        int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError);
        [OperationContract(Action = "http://kactus/IKNmLiqctWCF/Generic", ReplyAction = "http://kactus/IKNmLiqctWCF/GenericResponse")]
        [ServiceKnownType(typeof(object[]))]
        int Generic(object[] pDataIN, out object[] pDataOUT);
        [OperationContract(Action = "http://kactus/IKNmLiqctWCF/BuscarFechaServidor", ReplyAction = "http://kactus/IKNmLiqctWCF/BuscarFechaServidorResponse")]
        DateTime BuscarFechaServidor();
        [OperationContract(Action = "http://kactus/IKNmLiqctWCF/ActualizarSalidas", ReplyAction = "http://kactus/IKNmLiqctWCF/ActualizarSalidasResponse")]
        void ActualizarSalidas(string pStCodProg);
        [OperationContract(Action = "http://kactus/IKNmLiqctWCF/BuscarPathProgramaArreglo", ReplyAction = "http://kactus/IKNmLiqctWCF/BuscarPathProgramaArregloResponse")]
        [ServiceKnownType(typeof(object[]))]
        void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams,
                                        string pStTipUsua, string pStCodUsua,
                                        out  object[] pDataOUT);
        [OperationContract(Action = "http://kactus/IKNmLiqctWCF/GenerarRMT", ReplyAction = "http://kactus/IKNmLiqctWCF/GenerarRMTResponse")]
        [ServiceKnownType(typeof(object[]))]
        int GenerarRMT(object[] pDataIN);
        [OperationContract(Action = "http://kactus/IKNmLiqctWCF/AsignaEmpresa", ReplyAction = "http://kactus/IKNmLiqctWCF/AsignaEmpresaResponse")]
        [ServiceKnownType(typeof(object[]))]
        void AsignaEmpresa(object[] pDataIN);
        [OperationContract(Action = "http://kactus/IKNmLiqctWCF/EjecutarSQL", ReplyAction = "http://kactus/IKNmLiqctWCF/EjecutarSQLResponse")]
        [ServiceKnownType(typeof(object[]))]
        int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError);

    }
}
