/*
 * Declares the WCF service contract on which KNmCodde's channel is built, with one operation for
 * each forwarded method. Each operation has Action and ReplyAction names, and the service must use
 * the same names for a call to be dispatched. Operations with object-typed parameters or results
 * are marked with object[] as a known type, so that arrays can travel as object. Several
 * parameters that are object on the COM side are object[] here, so KNmCodde casts or wraps its
 * inputs before those calls.
 */
namespace KNmCoddeBD.ServiceReference {
    
    
    /// <summary>
    /// SessionMode.Required makes every channel on this contract sessionful. A channel rebuilt by
    /// Set_Appserver therefore starts a new session, and KNmCodde replays ProgramLogin right after
    /// rebuilding one. ConfigurationName is the contract name that a client endpoint in
    /// configuration has to use.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [global::System.ServiceModel.ServiceContractAttribute(Namespace="http://kactus", ConfigurationName="ServiceReference.IKNmCoddeWCF", SessionMode=global::System.ServiceModel.SessionMode.Required)]
    public interface IKNmCoddeWCF {
        
        /// <summary>
        /// ServiceKnownType(object[]) adds object[] to the serializer's known types. This lets an
        /// object-typed value such as Delta or OwnerData hold an array; without it, such an array
        /// could not be serialized.
        /// </summary>
        [global::System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmCoddeWCF/AS_ApplyUpdates", ReplyAction="http://kactus/IKNmCoddeWCF/AS_ApplyUpdatesResponse")]
        [global::System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData);
        
        /// <summary>
        /// Params is ref object[] here while the COM method takes ref object, so AS_GetRecords
        /// wraps non-array values in a one-element array before calling.
        /// </summary>
        [global::System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmCoddeWCF/AS_GetRecords", ReplyAction="http://kactus/IKNmCoddeWCF/AS_GetRecordsResponse")]
        [global::System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData);
        
        /// <summary>
        /// Data is an object[]; KNmCodde sends {""} in place of a DBNull value.
        /// </summary>
        [global::System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        [global::System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmCoddeWCF/AS_DataRequest", ReplyAction="http://kactus/IKNmCoddeWCF/AS_DataRequestResponse")]
        object AS_DataRequest(string ProviderName, object[] Data);
        
        /// <summary>
        /// Declares no known types, unlike the other operations that return object.
        /// </summary>
        [global::System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmCoddeWCF/AS_GetProviderNames", ReplyAction="http://kactus/IKNmCoddeWCF/AS_GetProviderNamesResponse")]
        object AS_GetProviderNames();
        
        [global::System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmCoddeWCF/AS_GetParams", ReplyAction="http://kactus/IKNmCoddeWCF/AS_GetParamsResponse")]
        [global::System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        object AS_GetParams(string ProviderName, ref object OwnerData);
        
        [global::System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmCoddeWCF/AS_RowRequest", ReplyAction="http://kactus/IKNmCoddeWCF/AS_RowRequestResponse")]
        [global::System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData);
        
        /// <summary>
        /// Params stays object here, so AS_Execute passes the COM value through as it is.
        /// </summary>
        [global::System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        [global::System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmCoddeWCF/AS_Execute", ReplyAction="http://kactus/IKNmCoddeWCF/AS_ExecuteResponse")]
        void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData);

        /// <summary>
        /// Returns the login result code with an object[] output. KNmCodde hands that array back as
        /// a plain object and treats a result of 1 as a failed login when replaying it.
        /// </summary>
        [global::System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        [global::System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmCoddeWCF/ProgramLogin", ReplyAction="http://kactus/IKNmCoddeWCF/ProgramLoginResponse")]
        int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError);
        
        [global::System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmCoddeWCF/Generic", ReplyAction="http://kactus/IKNmCoddeWCF/GenericResponse")]
        [global::System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        int Generic(object[] pDataIN, out object[] pDataOUT);
        
        [global::System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmCoddeWCF/BuscarFechaServidor", ReplyAction="http://kactus/IKNmCoddeWCF/BuscarFechaServidorResponse")]
        System.DateTime BuscarFechaServidor();
        
        [global::System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmCoddeWCF/ActualizarSalidas", ReplyAction="http://kactus/IKNmCoddeWCF/ActualizarSalidasResponse")]
        void ActualizarSalidas(string pStCodProg);
        
        /// <summary>
        /// pArrPrograma and pDataOUT are arrays here, while the COM method takes and returns
        /// object.
        /// </summary>
        [global::System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmCoddeWCF/BuscarPathProgramaArreglo", ReplyAction="http://kactus/IKNmCoddeWCF/BuscarPathProgramaArregloResponse")]
        [global::System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT);

        [global::System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        [global::System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmCoddeWCF/GenerarRMT", ReplyAction="http://kactus/IKNmCoddeWCF/GenerarRMTResponse")]
        int GenerarRMT(object[] pDataIN);
        
        [global::System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmCoddeWCF/AsignaEmpresa", ReplyAction="http://kactus/IKNmCoddeWCF/AsignaEmpresaResponse")]
        [global::System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        void AsignaEmpresa(object[] pDataIN);
        
        /// <summary>
        /// Same shape as ProgramLogin: a result code, an output array and an error string. KNmCodde
        /// retries this call once after reconnecting.
        /// </summary>
        [global::System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmCoddeWCF/EjecutarSQL", ReplyAction="http://kactus/IKNmCoddeWCF/EjecutarSQLResponse")]
        [global::System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError);
    }
}
