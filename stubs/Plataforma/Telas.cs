// Stand-in for the terminal platform's screens that the app derives from or pushes (host program: plain stand-ins).
using System.Windows.Input;
using Solribex.Framework.Aplicacao.Messaging;
using Solribex.Maquina.Controladores.ModeloAplicacao;
using Solribex.Maquina.Controladores.Mensagens.DispositivosTrabalhandoPorAplicacao;
using Solribex.Maquina.Mensagens.ModuloCapacidade.Aplicativos.Dados;
using Solribex.Maquina.Mensagens.ModuloCapacidade.ConfiguracaoAplicativos.Dados;
using Solribex.Maquina.Mensagens.ModuloControlador.TiposControlador.Dados;
using Solribex.Maquina.Mensagens.ModuloOperacao.SessoesDoDispositivo;
using Solribex.Maquina.Mensagens.ModuloOperacao.SessoesDoDispositivo.Dados;
using Solribex.Presentation.View;
using Solribex.Presentation.View.UseCase;

namespace Solribex.Maquina.Apresentacao.ModeloApresentacao
{
    public abstract class ModeloApresentacaoConfiguracao(Bus bus, MessageDialog messageDialog, SynchronizationContext synchronizationContext,
        NavigationController navigationController, MonitorDispositivos monitorDispositivos, ModeloAplicacaoControlador modeloAplicacaoControlador)
        : PresentationModelBase<SessaoDoDispositivo, Void>
    {
        public Bus Bus => bus;
        public MessageDialog MessageDialog => messageDialog;
        public SynchronizationContext SynchronizationContext => synchronizationContext;
        public NavigationController NavigationController => navigationController;
        public MonitorDispositivos MonitorDispositivos => monitorDispositivos;
        public SynchronizedCommand ComandoInicializar { get; } = new(() => modeloAplicacaoControlador.ComandoInicializar.Execute(null));
        public SynchronizedCommand ComandoAlterarComando { get; } = new(() => modeloAplicacaoControlador.ComandoAlterarComando.Execute(null));
        public SessaoDoDispositivo SessaoDoDispositivo { get; private set; } = new();

        protected abstract IdentidadeConfiguracaoAplicativo IdentidadeConfiguracaoAplicativo { get; }

        protected override Task OnRunStarting(SessaoDoDispositivo input)
        {
            SessaoDoDispositivo = input;
            modeloAplicacaoControlador.DefinirSessao(input);
            return Task.CompletedTask;
        }

        protected override Task OnRunFinishing() => Task.CompletedTask;
    }
}

namespace Solribex.Maquina.Controladores.ModeloApresentacao.Aplicativos
{
    public abstract class ModeloApresentacaoAplicativoBase(Bus bus, MessageDialog messageDialog, SynchronizationContext synchronizationContext,
        NavigationController navigationController) : PresentationModelBase<Void, Void>
    {
        public Bus Bus => bus;
        public MessageDialog MessageDialog => messageDialog;
        public SynchronizationContext SynchronizationContext => synchronizationContext;
        public NavigationController NavigationController => navigationController;
        public SessaoDoDispositivo SessaoDoDispositivo { get; private set; } = new();

        public abstract IdentidadeAplicativo IdentidadeAplicativo { get; }

        protected abstract Task AbrirConfiguracao(int valor);

        protected override async Task OnRunStarting(Void input)
        {
            var consulta = await Bus.Send(new ObterSessaoDoDispositivo()).WithSync();
            if (consulta.TryGetValue(out var sessao, out _))
                SessaoDoDispositivo = sessao;
        }

        protected async Task InicializarConfiguracao(int valor, bool aguardar = true)
        {
            var tarefa = AbrirConfiguracao(valor);
            if (aguardar)
                await tarefa.WithSync();
        }

        protected void VoltarComBackButtonPress() => _ = NavigationController.PopAsync(this);

        protected Task Abrir<TConfig>(Factory<PresenterBase<TConfig, SessaoDoDispositivo, Void>> fabrica)
            where TConfig : PresentationModelBase<SessaoDoDispositivo, Void> =>
            NavigationController.PushAsync(fabrica.Create(), SessaoDoDispositivo);
    }

    public abstract class ModeloApresentacaoAplicativo<TConfig0, TConfig1, TConfig2>(Bus bus, MessageDialog messageDialog,
        SynchronizationContext synchronizationContext, NavigationController navigationController,
        Factory<PresenterBase<TConfig0, SessaoDoDispositivo, Void>> fabrica0,
        Factory<PresenterBase<TConfig1, SessaoDoDispositivo, Void>> fabrica1,
        Factory<PresenterBase<TConfig2, SessaoDoDispositivo, Void>> fabrica2)
        : ModeloApresentacaoAplicativoBase(bus, messageDialog, synchronizationContext, navigationController)
        where TConfig0 : PresentationModelBase<SessaoDoDispositivo, Void>
        where TConfig1 : PresentationModelBase<SessaoDoDispositivo, Void>
        where TConfig2 : PresentationModelBase<SessaoDoDispositivo, Void>
    {
        protected override Task AbrirConfiguracao(int valor) => valor switch
        {
            1 => Abrir(fabrica1),
            2 => Abrir(fabrica2),
            _ => Abrir(fabrica0)
        };
    }
}

namespace Solribex.Maquina.ModeloApresentacao.Aplicativos
{
    using Solribex.Maquina.Controladores.ModeloApresentacao.Aplicativos;

    public abstract class ModeloApresentacaoAplicativo<TConfig0, TConfig1, TConfig2, TConfig3, TConfig4>(Bus bus, MessageDialog messageDialog,
        SynchronizationContext synchronizationContext, NavigationController navigationController,
        Factory<PresenterBase<TConfig0, SessaoDoDispositivo, Void>> fabrica0,
        Factory<PresenterBase<TConfig1, SessaoDoDispositivo, Void>> fabrica1,
        Factory<PresenterBase<TConfig2, SessaoDoDispositivo, Void>> fabrica2,
        Factory<PresenterBase<TConfig3, SessaoDoDispositivo, Void>> fabrica3,
        Factory<PresenterBase<TConfig4, SessaoDoDispositivo, Void>> fabrica4)
        : ModeloApresentacaoAplicativoBase(bus, messageDialog, synchronizationContext, navigationController)
        where TConfig0 : PresentationModelBase<SessaoDoDispositivo, Void>
        where TConfig1 : PresentationModelBase<SessaoDoDispositivo, Void>
        where TConfig2 : PresentationModelBase<SessaoDoDispositivo, Void>
        where TConfig3 : PresentationModelBase<SessaoDoDispositivo, Void>
        where TConfig4 : PresentationModelBase<SessaoDoDispositivo, Void>
    {
        protected override Task AbrirConfiguracao(int valor) => valor switch
        {
            1 => Abrir(fabrica1),
            2 => Abrir(fabrica2),
            3 => Abrir(fabrica3),
            4 => Abrir(fabrica4),
            _ => Abrir(fabrica0)
        };
    }
}
