/*
 * Requests an MB WAY payment through the Ifthenpay SOAP service and blocks until the customer
 * answers or five minutes pass. RequestPayment opens a WCF channel over HTTPS and calls SetPedido
 * with the key, reference, amount, phone, email and description. If the service accepts with state
 * "000", it polls EstadoPedidos for that one order every five seconds while the order reports
 * "555". The outcome goes into a PaymentResponseModel as the service's state and message, with
 * Success true only when the polled order state is "000". Text copies of requests and replies go
 * to the console and a local list. Any exception aborts the channel and returns whatever result
 * was filled so far.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using JaldaZo.FenviNex.Sage.Models;
using JaldaZo.FenviNex.Sage.IfthenPayMBWSoap;
using System.ServiceModel;
using System.Diagnostics;

namespace JaldaZo.FenviNex.Sage.Machines.MBWay
{
    public class MBWayIfthenpay : IMBWay, IHardware
    {
        /// <summary>
        /// Keeps no state between calls; each RequestPayment builds and closes its own channel.
        /// </summary>
        public MBWayIfthenpay()
        {
        }

        #region IHardware
        /// <summary>
        /// Reuses the localized brand string as the id.
        /// </summary>
        public string HardwareID
        {
            get
            {
                return HardwareBrand;
            }
        }

        public string HardwareType
        {
            get
            {
                return SmartResourceManager.Get(SmartAppID.FenviNex, "HW_TYPE");
            }
        }

        public string HardwareBrand
        {
            get
            {
                return SmartResourceManager.Get(SmartAppID.FenviNex, "HW_MBWAY_IFTHENPAY");
            }
        }

        public string HardwareModel
        {
            get
            {
                return "";
            }
        }

        public Bitmap HardwareLogo
        {
            get
            {
                return Properties.Resources.MBWay;
            }
        }

        #endregion

        /// <summary>
        /// Request transaction to device
        /// </summary>
        public PaymentResponseModel RequestPayment(
                                                   string MBWayKey, 
                                                   string AccountID, 
                                                   string ReceiverAccountID, 
                                                   string TransactionAmount, 
                                                   Customer customer, 
                                                   string reference, 
                                                   string description,
                                                   bool isTest, 
                                                   string ExtraData)
        {
            PaymentResponseModel result = new PaymentResponseModel();

            // A null or empty description is replaced by a fixed default text before it is sent.
            string descricao = string.IsNullOrEmpty(description) ? "Compra de bilhetes" : description ;
            
            // The same value is passed to SetPedido and to every EstadoPedidos call.
            string parametroAdicional = "09";
            
            // Referência do pedido, tamanho máximo de 25 caracteres
            string idPedido = reference;
            
            // Valor a cobrar, só aceita valores unitários (cêntimos)
            string valor = TransactionAmount;
            
            // Telemóvel do cliente para receber o pedido de pagamento
            string telemovel = customer.MobileTelephone1;
            
            // Email do cliente
            string email = string.IsNullOrEmpty(customer.Email) ? string.Empty : customer.Email;
            
            // Variável que vai guardar o xml a enviar para o serviço
            string postData = string.Empty;
            // Variável que vai guardar o xml a confirmar transação
            string responseData = string.Empty;
            
            // Variável para guardar a informação no log
            List<string> log = new List<string>();

            // Declared outside the try so the catch block can abort the channel if a call throws.
            IfthenPayMBWSoap.IfthenPayMBWSoap mbwService = null;

            try
            {
                // The binding uses default settings. The factory below is disposed by its using
                // block even when an exception leaves it early.
                BasicHttpsBinding httpBinding = new BasicHttpsBinding();

                // Endereço do serviço
                EndpointAddress endpointAddress = new EndpointAddress("https://mbw.ifthenpay.com/IfthenPayMBW.asmx");
                using (ChannelFactory<IfthenPayMBWSoap.IfthenPayMBWSoap> channelFactory = new ChannelFactory<IfthenPayMBWSoap.IfthenPayMBWSoap>(httpBinding, endpointAddress))
                {
                    mbwService = channelFactory.CreateChannel();

                    // This text only feeds the console and the log list. The service receives the
                    // same values as separate arguments of SetPedido.
                    postData = "<Input>";
                    postData += "  <MBWayKey>" + MBWayKey;
                    postData += "  <ParametroAdicional>" + parametroAdicional;
                    postData += "  <IdPedido>" + idPedido;
                    postData += "  <Valor>" + valor;
                    postData += "  <Telemovel>" + telemovel;
                    postData += "  <Email>" + email;
                    postData += "  <Descricao>" + descricao;

                    log.Add(postData);
                    Console.WriteLine(postData);

                    // Chamada do metodo do serviço que envia o pedido
                    RespostaPedido resPedido = mbwService.SetPedido(MBWayKey, parametroAdicional, idPedido, valor, telemovel, email, descricao);

                    // A null reply skips both the result update and the polling, so the result
                    // keeps its default values with Success false.
                    if (resPedido != null)
                    {
                        responseData = "<Pedido>"
                                                        + "<IdPedido>" + resPedido.IdPedido
                                                        + "<Valor>" + resPedido.Valor
                                                        + "<CodigoMoeda>" + resPedido.CodigoMoeda
                                                        + "<Estado>" + resPedido.Estado
                                                        + "<DataHora>" + resPedido.DataHora
                                                        + "<MsgDescricao>" + resPedido.MsgDescricao;

                        log.Add(responseData);
                        Console.WriteLine(responseData);

                        // The result is preset from SetPedido, so a request rejected with any
                        // state other than "000" returns that state and message with Success
                        // false.
                        result.Code = resPedido.Estado;
                        result.CodeDescription = resPedido.MsgDescricao ;
                        result.Success = false;

                        if (resPedido.Estado == "000")
                        {
                            // Polling asks only for the id returned by the service, not for the
                            // caller's reference.
                            string[] ids = { resPedido.IdPedido };

                            Stopwatch stopwatch = new Stopwatch();
                        
                            stopwatch.Start();

                            // isPaid acts as a loop-exit flag rather than a payment flag: it is
                            // set on any final order state and on a failed query. The loop is
                            // bounded by 300000 ms (five minutes). With a five-second pause per
                            // "555", that allows about 60 rounds.
                            bool isPaid = false;
                        
                            // Ciclo que vai consultar o estado do pedido durante 5 minutos, intervalo 5s
                            while (!isPaid && stopwatch.ElapsedMilliseconds < 300000)
                            {
                                postData = "<Input>"
                                                        + "  <MBWayKey>" + MBWayKey
                                                        + "  <ParametroAdicional>" + parametroAdicional
                                                        + "<Pedidos>" + string.Concat(ids);

                                log.Add(postData);
                                Console.WriteLine(postData);

                                // Chamada do metodo do serviço que consulta o estado do pedido
                                RespostaPedidoEstado resEstadoPedidos = mbwService.EstadoPedidos(MBWayKey, parametroAdicional, ids);
                            
                                // When the reply is null or its list is empty, nothing is updated
                                // and the loop repeats immediately without the five-second pause.
                                if (resEstadoPedidos != null)
                                {
                                    if (resEstadoPedidos.Estado == "000")
                                    {
                                        if (resEstadoPedidos.EstadoPedidos.Count() > 0)
                                        {
                                            // Only the first entry is read, since exactly one id
                                            // was requested.
                                            Pedido mbWayOrder = resEstadoPedidos.EstadoPedidos.FirstOrDefault();

                                            if (mbWayOrder != null)
                                            {
                                                // Success is reset to false on each round and
                                                // becomes true only when the order state is "000".
                                                result.Code = mbWayOrder.Estado;
                                                result.CodeDescription = mbWayOrder.MsgDescricao;
                                                result.Success = false;

                                                if (mbWayOrder.Estado == "000")
                                                {
                                                    result.Success = true;
                                                }

                                                responseData = "<Pedido>"
                                                                        + "<IdPedido>" + mbWayOrder.IdPedido
                                                                        + "<Estado>" + mbWayOrder.Estado
                                                                        + "<DataHoraPedidoAtualizado>" + mbWayOrder.DataHoraPedidoAtualizado
                                                                        + "<DataHoraPedidoRegistado>" + mbWayOrder.DataHoraPedidoRegistado
                                                                        + "<MsgDescricao>" + mbWayOrder.MsgDescricao
                                                                        + Environment.NewLine;

                                                log.Add(responseData);
                                                Console.WriteLine(responseData);

                                                // "555" keeps polling after a five-second sleep; any
                                                // other state ends the loop with the result set
                                                // above. If five minutes pass while the state is
                                                // still "555", the result holds Code "555" with
                                                // Success false.
                                                if (mbWayOrder.Estado == "555")
                                                {
                                                    //Aguarda Confirmação Cliente
                                                    //continuar ciclo                                           
                                                    System.Threading.Thread.Sleep(5000);
                                                }
                                                else
                                                {
                                                    //Pedido terminado
                                                    isPaid = true;
                                                }
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // A failed query, as opposed to a failed order, ends
                                        // polling and reports the service's query-level state and
                                        // message.
                                        responseData = "<Pedido>"
                                                                + "<DataHora>" + resEstadoPedidos.DataHora
                                                                + "<Estado>" + resEstadoPedidos.Estado
                                                                + "<MsgDescricao>" + resEstadoPedidos.MsgDescricao
                                                                + Environment.NewLine;

                                        log.Add(responseData);
                                        Console.WriteLine(responseData);

                                        //Consulta falhou: terminar com o erro do serviço
                                        result.Code = resEstadoPedidos.Estado;
                                        result.CodeDescription = resEstadoPedidos.MsgDescricao;
                                        // Stops the loop. Success keeps the false value from the
                                        // SetPedido step or the last "555" round.
                                        isPaid = true;
                                    }
                                }
                            }
                        }
                    }
                    //fecho canal de comunicação
                    ((ICommunicationObject)mbwService).Close();
                    // On the normal path the channel and factory are closed in order before the
                    // using block disposes the factory.
                    channelFactory.Close();
                }
            }
            catch (Exception)
            {
                //terminar e cancelar canal de comunicação
                ICommunicationObject channel = mbwService as ICommunicationObject;
                // The exception is swallowed rather than rethrown. Aborting drops the channel
                // without a graceful close, and the caller only sees the result as it stood when
                // the exception occurred.
                if (channel != null)
                {
                    channel.Abort();
                }
            }

            // Every path, including the catch path, returns this same result object.
            return result;
        }

        /// <summary>
        /// Refunds are not offered by this provider; any call throws NotSupportedException.
        /// </summary>
        public bool RequestRefund(int transactionAmount, string phoneNumber, object transaction, ref bool exit)
        {
            throw new NotSupportedException();
        }
    }
}
