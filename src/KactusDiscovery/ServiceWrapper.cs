using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.ServiceModel.Description;

namespace KactusDiscovery
{
    /// <summary>
    /// Builds the session channel to the application server: net.tcp://{servidor}:{puerto}/{contract
    /// name without its leading I}, servidor being the server's host and puerto its port.
    /// </summary>
    public class ServiceWrapper<T>
    {
        public T Channel { get; private set; }

        public ServiceWrapper(string servidor, string puerto)
        {
            ChannelFactory<T> lfactory = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None),
                new EndpointAddress("net.tcp://" + servidor + ":" + puerto + "/" + typeof(T).Name.Substring(1)));
            KnownTypesOperationBehavior.Aplicar(lfactory.Endpoint);
            Channel = lfactory.CreateChannel();
        }
    }

    /// <summary>
    /// Hands each operation's own known types ([ServiceKnownType]) to its serializer, which Mono
    /// leaves out on synchronous operations. Applied on the client's and the server's endpoint.
    /// </summary>
    public class KnownTypesOperationBehavior : DataContractSerializerOperationBehavior
    {
        readonly OperationDescription g_operation;

        public KnownTypesOperationBehavior(OperationDescription operation) : base(operation)
        {
            g_operation = operation;
        }

        public static void Aplicar(ServiceEndpoint endpoint)
        {
            foreach (OperationDescription lop in endpoint.Contract.Operations)
            {
                lop.Behaviors.Remove<DataContractSerializerOperationBehavior>();
                lop.Behaviors.Add(new KnownTypesOperationBehavior(lop));
            }
        }

        public override XmlObjectSerializer CreateSerializer(Type type, string name, string ns, IList<Type> knownTypes)
        {
            return base.CreateSerializer(type, name, ns, knownTypes.Union(g_operation.KnownTypes).ToList());
        }
    }
}
