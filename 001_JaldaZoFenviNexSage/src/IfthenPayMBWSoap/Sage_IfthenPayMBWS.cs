namespace JaldaZo.FenviNex.Sage.IfthenPayMBWSoap
{
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="https://www.ifthenpay.com/")]
    public class RespostaPedido : object, System.ComponentModel.INotifyPropertyChanged {
        
        private string idPedidoField;
        
        private string valorField;
        
        private string codigoMoedaField;
        
        private string estadoField;
        
        private string dataHoraField;
        
        private string msgDescricaoField;

        private System.ComponentModel.PropertyChangedEventHandler PropertyChangedEvent;

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged {
            add {
                System.ComponentModel.PropertyChangedEventHandler handler = this.PropertyChangedEvent;
                System.ComponentModel.PropertyChangedEventHandler check;
                do {
                    check = handler;
                    System.ComponentModel.PropertyChangedEventHandler combined = ((System.ComponentModel.PropertyChangedEventHandler)(System.Delegate.Combine(check, value)));
                    handler = System.Threading.Interlocked.CompareExchange(ref this.PropertyChangedEvent, combined, check);
                } while ((object)handler != (object)check);
            }
            remove {
                System.ComponentModel.PropertyChangedEventHandler handler = this.PropertyChangedEvent;
                System.ComponentModel.PropertyChangedEventHandler check;
                do {
                    check = handler;
                    System.ComponentModel.PropertyChangedEventHandler combined = ((System.ComponentModel.PropertyChangedEventHandler)(System.Delegate.Remove(check, value)));
                    handler = System.Threading.Interlocked.CompareExchange(ref this.PropertyChangedEvent, combined, check);
                } while ((object)handler != (object)check);
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public string IdPedido {
            get {
                return this.idPedidoField;
            }
            set {
                this.idPedidoField = value;
                this.RaisePropertyChanged(global::App.Records.StringDecoder.GetString(32410));
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public string Valor {
            get {
                return this.valorField;
            }
            set {
                this.valorField = value;
                this.RaisePropertyChanged(global::App.Records.StringDecoder.GetString(32427));
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=2)]
        public string CodigoMoeda {
            get {
                return this.codigoMoedaField;
            }
            set {
                this.codigoMoedaField = value;
                this.RaisePropertyChanged(global::App.Records.StringDecoder.GetString(32438));
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=3)]
        public string Estado {
            get {
                return this.estadoField;
            }
            set {
                this.estadoField = value;
                this.RaisePropertyChanged(global::App.Records.StringDecoder.GetString(32461));
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=4)]
        public string DataHora {
            get {
                return this.dataHoraField;
            }
            set {
                this.dataHoraField = value;
                this.RaisePropertyChanged(global::App.Records.StringDecoder.GetString(32474));
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=5)]
        public string MsgDescricao {
            get {
                return this.msgDescricaoField;
            }
            set {
                this.msgDescricaoField = value;
                this.RaisePropertyChanged(global::App.Records.StringDecoder.GetString(32491));
            }
        }
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChangedEvent;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="https://www.ifthenpay.com/")]
    public class Pedido : object, System.ComponentModel.INotifyPropertyChanged {
        
        private string idPedidoField;
        
        private string estadoField;
        
        private string dataHoraPedidoRegistadoField;
        
        private string dataHoraPedidoAtualizadoField;
        
        private string msgDescricaoField;
        
        private System.ComponentModel.PropertyChangedEventHandler PropertyChangedEvent;

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged {
            add {
                System.ComponentModel.PropertyChangedEventHandler handler = this.PropertyChangedEvent;
                System.ComponentModel.PropertyChangedEventHandler check;
                do {
                    check = handler;
                    System.ComponentModel.PropertyChangedEventHandler combined = ((System.ComponentModel.PropertyChangedEventHandler)(System.Delegate.Combine(check, value)));
                    handler = System.Threading.Interlocked.CompareExchange(ref this.PropertyChangedEvent, combined, check);
                } while ((object)handler != (object)check);
            }
            remove {
                System.ComponentModel.PropertyChangedEventHandler handler = this.PropertyChangedEvent;
                System.ComponentModel.PropertyChangedEventHandler check;
                do {
                    check = handler;
                    System.ComponentModel.PropertyChangedEventHandler combined = ((System.ComponentModel.PropertyChangedEventHandler)(System.Delegate.Remove(check, value)));
                    handler = System.Threading.Interlocked.CompareExchange(ref this.PropertyChangedEvent, combined, check);
                } while ((object)handler != (object)check);
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public string IdPedido {
            get {
                return this.idPedidoField;
            }
            set {
                this.idPedidoField = value;
                this.RaisePropertyChanged(global::App.Records.StringDecoder.GetString(32410));
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public string Estado {
            get {
                return this.estadoField;
            }
            set {
                this.estadoField = value;
                this.RaisePropertyChanged(global::App.Records.StringDecoder.GetString(32461));
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=2)]
        public string DataHoraPedidoRegistado {
            get {
                return this.dataHoraPedidoRegistadoField;
            }
            set {
                this.dataHoraPedidoRegistadoField = value;
                this.RaisePropertyChanged(global::App.Records.StringDecoder.GetString(32516));
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=3)]
        public string DataHoraPedidoAtualizado {
            get {
                return this.dataHoraPedidoAtualizadoField;
            }
            set {
                this.dataHoraPedidoAtualizadoField = value;
                this.RaisePropertyChanged(global::App.Records.StringDecoder.GetString(32563));
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=4)]
        public string MsgDescricao {
            get {
                return this.msgDescricaoField;
            }
            set {
                this.msgDescricaoField = value;
                this.RaisePropertyChanged(global::App.Records.StringDecoder.GetString(32491));
            }
        }
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChangedEvent;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="https://www.ifthenpay.com/")]
    public class RespostaPedidoEstado : object, System.ComponentModel.INotifyPropertyChanged {
        
        private Pedido[] estadoPedidosField;
        
        private string estadoField;
        
        private string dataHoraField;
        
        private string msgDescricaoField;
        
        private System.ComponentModel.PropertyChangedEventHandler PropertyChangedEvent;
        
        /// <remarks/>
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged {
            add {
                System.ComponentModel.PropertyChangedEventHandler handler = this.PropertyChangedEvent;
                System.ComponentModel.PropertyChangedEventHandler check;
                do {
                    check = handler;
                    System.ComponentModel.PropertyChangedEventHandler combined = ((System.ComponentModel.PropertyChangedEventHandler)(System.Delegate.Combine(check, value)));
                    handler = System.Threading.Interlocked.CompareExchange(ref this.PropertyChangedEvent, combined, check);
                } while ((object)handler != (object)check);
            }
            remove {
                System.ComponentModel.PropertyChangedEventHandler handler = this.PropertyChangedEvent;
                System.ComponentModel.PropertyChangedEventHandler check;
                do {
                    check = handler;
                    System.ComponentModel.PropertyChangedEventHandler combined = ((System.ComponentModel.PropertyChangedEventHandler)(System.Delegate.Remove(check, value)));
                    handler = System.Threading.Interlocked.CompareExchange(ref this.PropertyChangedEvent, combined, check);
                } while ((object)handler != (object)check);
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlArrayAttribute(Order=0)]
        public Pedido[] EstadoPedidos {
            get {
                return this.estadoPedidosField;
            }
            set {
                this.estadoPedidosField = value;
                this.RaisePropertyChanged(global::App.Records.StringDecoder.GetString(32612));
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public string Estado {
            get {
                return this.estadoField;
            }
            set {
                this.estadoField = value;
                this.RaisePropertyChanged(global::App.Records.StringDecoder.GetString(32461));
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=2)]
        public string DataHora {
            get {
                return this.dataHoraField;
            }
            set {
                this.dataHoraField = value;
                this.RaisePropertyChanged(global::App.Records.StringDecoder.GetString(32474));
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=3)]
        public string MsgDescricao {
            get {
                return this.msgDescricaoField;
            }
            set {
                this.msgDescricaoField = value;
                this.RaisePropertyChanged(global::App.Records.StringDecoder.GetString(32491));
            }
        }
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChangedEvent;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public class IfthenPayMBWSoapClient : System.ServiceModel.ClientBase<IfthenPayMBWSoap>, IfthenPayMBWSoap {
        
        public IfthenPayMBWSoapClient() {
        }
        
        public IfthenPayMBWSoapClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        public IfthenPayMBWSoapClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public IfthenPayMBWSoapClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public IfthenPayMBWSoapClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        public RespostaPedido SetPedidoSync(string MbWayKey, string canal, string referencia, string valor, string nrtlm, string email, string descricao) {
            return base.Channel.SetPedidoSync(MbWayKey, canal, referencia, valor, nrtlm, email, descricao);
        }
        
        public System.Threading.Tasks.Task<RespostaPedido> SetPedidoSyncAsync(string MbWayKey, string canal, string referencia, string valor, string nrtlm, string email, string descricao) {
            return base.Channel.SetPedidoSyncAsync(MbWayKey, canal, referencia, valor, nrtlm, email, descricao);
        }
        
        public void SetPedidoSyncJSON(string MbWayKey, string canal, string referencia, string valor, string nrtlm, string email, string descricao) {
            base.Channel.SetPedidoSyncJSON(MbWayKey, canal, referencia, valor, nrtlm, email, descricao);
        }
        
        public System.Threading.Tasks.Task SetPedidoSyncJSONAsync(string MbWayKey, string canal, string referencia, string valor, string nrtlm, string email, string descricao) {
            return base.Channel.SetPedidoSyncJSONAsync(MbWayKey, canal, referencia, valor, nrtlm, email, descricao);
        }
        
        public void EstadoPedidosSyncJSON(string MbWayKey, string canal, string[] idspagamento) {
            base.Channel.EstadoPedidosSyncJSON(MbWayKey, canal, idspagamento);
        }
        
        public System.Threading.Tasks.Task EstadoPedidosSyncJSONAsync(string MbWayKey, string canal, string[] idspagamento) {
            return base.Channel.EstadoPedidosSyncJSONAsync(MbWayKey, canal, idspagamento);
        }
        
        public RespostaPedidoEstado EstadoPedidos(string MbWayKey, string canal, string[] idspagamento) {
            return base.Channel.EstadoPedidos(MbWayKey, canal, idspagamento);
        }
        
        public System.Threading.Tasks.Task<RespostaPedidoEstado> EstadoPedidosAsync(string MbWayKey, string canal, string[] idspagamento) {
            return base.Channel.EstadoPedidosAsync(MbWayKey, canal, idspagamento);
        }
        
        public void EstadoPedidosJSON(string MbWayKey, string canal, string[] idspagamento) {
            base.Channel.EstadoPedidosJSON(MbWayKey, canal, idspagamento);
        }
        
        public System.Threading.Tasks.Task EstadoPedidosJSONAsync(string MbWayKey, string canal, string[] idspagamento) {
            return base.Channel.EstadoPedidosJSONAsync(MbWayKey, canal, idspagamento);
        }
        
        public RespostaPedido SetPedido(string MbWayKey, string canal, string referencia, string valor, string nrtlm, string email, string descricao) {
            return base.Channel.SetPedido(MbWayKey, canal, referencia, valor, nrtlm, email, descricao);
        }
        
        public System.Threading.Tasks.Task<RespostaPedido> SetPedidoAsync(string MbWayKey, string canal, string referencia, string valor, string nrtlm, string email, string descricao) {
            return base.Channel.SetPedidoAsync(MbWayKey, canal, referencia, valor, nrtlm, email, descricao);
        }
        
        public void SetPedidoJSON(string MbWayKey, string canal, string referencia, string valor, string nrtlm, string email, string descricao) {
            base.Channel.SetPedidoJSON(MbWayKey, canal, referencia, valor, nrtlm, email, descricao);
        }
        
        public System.Threading.Tasks.Task SetPedidoJSONAsync(string MbWayKey, string canal, string referencia, string valor, string nrtlm, string email, string descricao) {
            return base.Channel.SetPedidoJSONAsync(MbWayKey, canal, referencia, valor, nrtlm, email, descricao);
        }
    }
}
