/*
 * Builds the object graph for the console example. It creates the message bus, a registration
 * service with a fixed serial number, the electronics on a serial port path, and a map renderer
 * tied to the bus. It then opens a device session for operator, vehicle and client identity 1.
 * Last, it builds an immutable container that holds the Fertil presentation module and these
 * shared instances. The property initializers for Bus, Navegacao and Contexto run before the
 * constructor body, so they already exist when the body uses them.
 */
using Solribex.Framework.Aplicacao.Messaging;
using Solribex.Framework.Infraestrutura.Native;
using Solribex.Infraestrutura.Dependency;
using Solribex.Mapa;
using Solribex.Maquina.Cadastro;
using Solribex.Maquina.Controladores.ModeloApresentacao.Aplicativos.Fertil.DependencyInversion;
using Solribex.Maquina.Embarcado;
using Solribex.Maquina.Mensagens.ModuloCapacidade.Clientes.Dados;
using Solribex.Maquina.Mensagens.ModuloCapacidade.Dispositivos.Dados;
using Solribex.Maquina.Mensagens.ModuloCapacidade.Operadores.Dados;
using Solribex.Maquina.Mensagens.ModuloCapacidade.Veiculos.Dados;
using Solribex.Maquina.Mensagens.ModuloCapacidade.Versionamento.Dados;
using Solribex.Presentation.View;
using Solribex.Threading;

namespace Fertil.Example;

public sealed class Composicao
{
    /// <summary>
    /// `porta` goes only into the temporary configuration held in the container, while
    /// `portaDaEletronica` goes to the electronics, so the two paths can differ.
    /// </summary>
    public Composicao(string porta, MessageDialog dialogo, string portaDaEletronica = "/dev/ttyFertil0")
    {
        Registro = new ServicoRegistro(Bus, new NumeroSerieDoDispositivo("SLX-FERTIL-0001"), new Versao("2026-12-10"));
        Eletronica = new Eletronica(Bus, portaDaEletronica);
        // The renderer is not stored. It is only constructed with the bus.
        _ = new RenderizadorMapa(Bus);
        // The session is opened before the container is built, so it already exists when screens
        // resolved later query it.
        Registro.AbrirSessaoDoDispositivo(new Operador(new IdentidadeOperador(1), "Operador"), new Veiculo(new IdentidadeVeiculo(1), "Trator"),
            new Cliente(new IdentidadeCliente(1), "Cliente"));
        // The outer builder combines the application module with an inner builder of ready
        // instances. The context and the configuration are registered under their base types, so
        // resolving `SynchronizationContext` or `ConfiguracaoTemporaria` yields these objects.
        Container = new ImmutableContainerBuilder([
            new ControladorModeloApresentacaoAplicativoFertil(),
            new ImmutableContainerBuilder([
                ContainerRegistration.CreateInstance(Bus),
                ContainerRegistration.CreateInstance(Navegacao),
                ContainerRegistration.CreateInstance(dialogo),
                ContainerRegistration.CreateInstance<SynchronizationContext>(Contexto),
                ContainerRegistration.CreateInstance(new SerialPortFactory()),
                ContainerRegistration.CreateInstance<ConfiguracaoTemporaria>(new ConfiguracaoTemporariaDefault(porta))
            ])
        ]).Build();
    }

    public Bus Bus { get; } = new();
    public ServicoRegistro Registro { get; }
    public Eletronica Eletronica { get; }
    public NavigationController Navegacao { get; } = new();
    public SingleThreadSynchronizationContext Contexto { get; } = new();
    public Container Container { get; }
}
