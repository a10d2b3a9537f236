namespace JaldaZo.FenviNex.Sage.IfthenPayMBWSoap
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="IfthenPayMBWSoap.IfthenPayMBWSoap", Namespace="https://www.ifthenpay.com/")]
    public interface IfthenPayMBWSoap
    {
        [System.ServiceModel.OperationContractAttribute(Action="https://www.ifthenpay.com/SetPedidoSync", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormat(SupportFaults=true)]
        RespostaPedido SetPedidoSync(string MbWayKey, string canal, string referencia, string valor, string nrtlm, string email, string descricao);
        
        [System.ServiceModel.OperationContractAttribute(Action="https://www.ifthenpay.com/SetPedidoSync", ReplyAction="*")]
        System.Threading.Tasks.Task<RespostaPedido> SetPedidoSyncAsync(string MbWayKey, string canal, string referencia, string valor, string nrtlm, string email, string descricao);
        
        [System.ServiceModel.OperationContractAttribute(Action="https://www.ifthenpay.com/SetPedidoSyncJSON", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormat(SupportFaults=true)]
        void SetPedidoSyncJSON(string MbWayKey, string canal, string referencia, string valor, string nrtlm, string email, string descricao);
        
        [System.ServiceModel.OperationContractAttribute(Action="https://www.ifthenpay.com/SetPedidoSyncJSON", ReplyAction="*")]
        System.Threading.Tasks.Task SetPedidoSyncJSONAsync(string MbWayKey, string canal, string referencia, string valor, string nrtlm, string email, string descricao);
        
        [System.ServiceModel.OperationContractAttribute(Action="https://www.ifthenpay.com/EstadoPedidosSyncJSON", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormat(SupportFaults=true)]
        void EstadoPedidosSyncJSON(string MbWayKey, string canal, string[] idspagamento);

        [System.ServiceModel.OperationContractAttribute(Action="https://www.ifthenpay.com/EstadoPedidosSyncJSON", ReplyAction="*")]
        System.Threading.Tasks.Task EstadoPedidosSyncJSONAsync(string MbWayKey, string canal, string[] idspagamento);
        
        [System.ServiceModel.OperationContractAttribute(Action="https://www.ifthenpay.com/EstadoPedidos", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormat(SupportFaults=true)]
        RespostaPedidoEstado EstadoPedidos(string MbWayKey, string canal, string[] idspagamento);
        
        [System.ServiceModel.OperationContractAttribute(Action="https://www.ifthenpay.com/EstadoPedidos", ReplyAction="*")]
        System.Threading.Tasks.Task<RespostaPedidoEstado> EstadoPedidosAsync(string MbWayKey, string canal, string[] idspagamento);

        [System.ServiceModel.OperationContractAttribute(Action="https://www.ifthenpay.com/EstadoPedidosJSON", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormat(SupportFaults=true)]
        void EstadoPedidosJSON(string MbWayKey, string canal, string[] idspagamento);
        
        [System.ServiceModel.OperationContractAttribute(Action="https://www.ifthenpay.com/EstadoPedidosJSON", ReplyAction="*")]
        System.Threading.Tasks.Task EstadoPedidosJSONAsync(string MbWayKey, string canal, string[] idspagamento);
        
        [System.ServiceModel.OperationContractAttribute(Action="https://www.ifthenpay.com/SetPedido", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormat(SupportFaults=true)]
        RespostaPedido SetPedido(string MbWayKey, string canal, string referencia, string valor, string nrtlm, string email, string descricao);
        
        [System.ServiceModel.OperationContractAttribute(Action="https://www.ifthenpay.com/SetPedido", ReplyAction="*")]
        System.Threading.Tasks.Task<RespostaPedido> SetPedidoAsync(string MbWayKey, string canal, string referencia, string valor, string nrtlm, string email, string descricao);
        
        [System.ServiceModel.OperationContractAttribute(Action="https://www.ifthenpay.com/SetPedidoJSON", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormat(SupportFaults=true)]
        void SetPedidoJSON(string MbWayKey, string canal, string referencia, string valor, string nrtlm, string email, string descricao);
        
        [System.ServiceModel.OperationContractAttribute(Action="https://www.ifthenpay.com/SetPedidoJSON", ReplyAction="*")]
        System.Threading.Tasks.Task SetPedidoJSONAsync(string MbWayKey, string canal, string referencia, string valor, string nrtlm, string email, string descricao);
    }
}
