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
    public abstract class ModeloApresentacaoAplicativo<TConfig0, TConfig1, TConfig2> : PresentationModelBase<Void, Void>
        where TConfig0 : PresentationModelBase<SessaoDoDispositivo, Void>
        where TConfig1 : PresentationModelBase<SessaoDoDispositivo, Void>
        where TConfig2 : PresentationModelBase<SessaoDoDispositivo, Void>
    {
        private readonly Factory<PresenterBase<TConfig0, SessaoDoDispositivo, Void>> fabrica0;
        private readonly Factory<PresenterBase<TConfig1, SessaoDoDispositivo, Void>> fabrica1;
        private readonly Factory<PresenterBase<TConfig2, SessaoDoDispositivo, Void>> fabrica2;

        protected ModeloApresentacaoAplicativo(Bus bus, MessageDialog messageDialog, SynchronizationContext synchronizationContext, NavigationController navigationController,
            Factory<PresenterBase<TConfig0, SessaoDoDispositivo, Void>> fabrica0,
            Factory<PresenterBase<TConfig1, SessaoDoDispositivo, Void>> fabrica1,
            Factory<PresenterBase<TConfig2, SessaoDoDispositivo, Void>> fabrica2)
        {
            Bus = bus;
            MessageDialog = messageDialog;
            SynchronizationContext = synchronizationContext;
            NavigationController = navigationController;
            this.fabrica0 = fabrica0;
            this.fabrica1 = fabrica1;
            this.fabrica2 = fabrica2;
        }

        public Bus Bus { get; }
        public MessageDialog MessageDialog { get; }
        public SynchronizationContext SynchronizationContext { get; }
        public NavigationController NavigationController { get; }
        public SessaoDoDispositivo SessaoDoDispositivo { get; private set; } = new();

        public abstract IdentidadeAplicativo IdentidadeAplicativo { get; }

        protected override async Task OnRunStarting(Void input)
        {
            var consulta = await Bus.Send(new ObterSessaoDoDispositivo()).WithSync();
            if (consulta.TryGetValue(out var sessao, out _))
                SessaoDoDispositivo = sessao;
        }

        protected async Task InicializarConfiguracao(int valor, bool aguardar = true)
        {
            var tarefa = valor switch
            {
                1 => NavigationController.PushAsync(fabrica1.Create(), SessaoDoDispositivo),
                2 => NavigationController.PushAsync(fabrica2.Create(), SessaoDoDispositivo),
                _ => NavigationController.PushAsync(fabrica0.Create(), SessaoDoDispositivo)
            };
            if (aguardar)
                await tarefa.WithSync();
        }

        protected void VoltarComBackButtonPress() => _ = NavigationController.PopAsync(this);
    }
}
