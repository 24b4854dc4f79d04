/*
 * Runs a spreader-type fertilizer application over three configuration presenters, which the base
 * class builds from the given factories. When a run starts, the base start-up step runs first. The
 * device-application record for the current device session is then fetched or created over the
 * bus. On success that record is published through DispositivoAplicativo, and its default
 * configuration is applied. On failure an error dialog lists the warnings, and the screen
 * navigates back without applying any configuration.
 */
using System.Threading;
using System.Threading.Tasks;
using Solribex.Framework.Aplicacao.Messaging;
using Solribex.Maquina.Cadastro.DominioCapacidade.Mensagens.ModuloBase.Aplicativos;
using Solribex.Maquina.Cadastro.DominioCapacidade.Mensagens.ModuloBase.DispositivosAplicativo;
using Solribex.Maquina.Cadastro.DominioCapacidade.Mensagens.ModuloSpreader.Aplicativos;
using Solribex.Maquina.Cadastro.DominioCapacidade.Mensagens.ModuloSpreader.DispositivoAplicativos;
using Solribex.Maquina.Controladores.ModeloApresentacao.Aplicativos.Fertil.InicializacaoDados;
using Solribex.Maquina.Mensagens.ModuloCapacidade.Aplicativos.Dados;
using Solribex.Maquina.Mensagens.ModuloOperacao.SessoesDoDispositivo.Dados;
using Solribex.Presentation.View;
using Solribex.Presentation.View.UseCase;

namespace Solribex.Maquina.Controladores.ModeloApresentacao.Aplicativos.Fertil
{
    public abstract class AplicativoFertil<TConfig0, TConfig1, TConfig2> : ModeloApresentacaoAplicativo<TConfig0, TConfig1, TConfig2>
        where TConfig0 : ModeloApresentacaoConfiguracaoFertil
        where TConfig1 : ModeloApresentacaoConfiguracaoFertil
        where TConfig2 : ModeloApresentacaoConfiguracaoFertil
    {
        readonly ComunicacaoPortaSerial comunicacaoPortaSerial;
        readonly DependencyInversion.ConfiguracaoTemporaria configuracaoTemporaria;

        protected AplicativoFertil(Bus bus
            , MessageDialog messageDialog
            , NavigationController navigationController
            , SynchronizationContext synchronizatonContext
            , ComunicacaoPortaSerial comunicacaoPortaSerial
            , Factory<PresenterBase<TConfig0, SessaoDoDispositivo, Void>> fabrica0
            , Factory<PresenterBase<TConfig1, SessaoDoDispositivo, Void>> fabrica1
            , Factory<PresenterBase<TConfig2, SessaoDoDispositivo, Void>> fabrica2
            , DependencyInversion.ConfiguracaoTemporaria configuracaoTemporaria
         ) : base(bus, messageDialog, synchronizatonContext, navigationController, fabrica0, fabrica1, fabrica2)
        {
            this.comunicacaoPortaSerial = comunicacaoPortaSerial;
            this.configuracaoTemporaria = configuracaoTemporaria;
            // An empty device application is set here, so the property holds an instance before
            // any run has loaded the real record.
            DispositivoAplicativo = new DispositivoAplicativo<ParametrosAplicativoSpreader>();
        }

        public override IdentidadeAplicativo IdentidadeAplicativo => FabricaIdentidadeAplicativo.Spreader;

        /// <summary>
        /// The null-forgiving default is replaced by the constructor, so readers never see null
        /// through the property.
        /// </summary>
        DispositivoAplicativo<ParametrosAplicativoSpreader> dispositivoAplicativo = default!;
        public DispositivoAplicativo<ParametrosAplicativoSpreader> DispositivoAplicativo
        {
            get { return dispositivoAplicativo; }
            private set
            {
                // Assigning the same instance again returns early, so no change notification is
                // raised for a value that has not changed.
                if (dispositivoAplicativo == value)
                    return;

                dispositivoAplicativo = value;
                OnPropertyChanged(nameof(DispositivoAplicativo));
            }
        }

        protected override async Task OnRunStarting(Void input)
        {
            // The default configuration is loaded only after the base start-up step has finished,
            // so that step's work is done before the device record is read.
            await base.OnRunStarting(input).WithSync();
            await InicializarConfiguracaoPadrao().WithSync();
        }

        async Task InicializarConfiguracaoPadrao()
        {
            // The device identity of the current session is passed as both of the repository's
            // identity arguments.
            var resultDispositivoAplicativo = await RepositorioDispositivoAplicativoSpreader.ObterOuInicializar(Bus,
                SessaoDoDispositivo.Identidade.IdentidadeDispositivo,
                SessaoDoDispositivo.Identidade.IdentidadeDispositivo).WithSync();

            // When the lookup fails, the method shows the warnings, navigates back and stops.
            // DispositivoAplicativo then keeps its previous value, and no configuration is
            // applied.
            if (!resultDispositivoAplicativo.TryGetValue(out var dispositivoAplicativo, out var avisos))
            {
                await MessageDialog.ShowAsync("Dispositivo Aplicativo Nao Cadastrado", avisos.ToString()! ,EventLevel.Error).WithSync();
                VoltarComBackButtonPress();
                return;
            }

            // The value is assigned through the property setter, so bound views are notified when
            // the loaded record differs from the current one.
            DispositivoAplicativo = dispositivoAplicativo!;

            // The run starts from the configuration stored as the device's default, read from its
            // Valor.
            await InicializarConfiguracao(DispositivoAplicativo.ConfiguracaoPadrao.Valor).WithSync();
        }
    }
}
