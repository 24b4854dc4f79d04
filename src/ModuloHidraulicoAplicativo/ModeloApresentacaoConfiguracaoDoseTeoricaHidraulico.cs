/*
 * Loads, edits and saves three dose values of the Fertil controlling device for the current device
 * session. OnRunStarting picks the Fertil controller type from its input, reads the session and
 * then the controlling device. If that read fails, it initializes the applying device and then the
 * controlling device. The device's doses are copied into the bindable Dose properties.
 * FuncaoSalvar copies the properties back into the cached dispositivoControlando, which is the
 * state shared by loading and saving, and sends it through the repository. Back only pops the
 * page.
 */
using Solribex.Framework.Aplicacao.Messaging;
using Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloBase.DispositivosAplicando;
using Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloBase.DispositivosControlando;
using Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloFertil.Alarmes;
using Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloFertil.DispositivosAplicando;
using Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloFertil.DispositivosControlando;
using Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloFertil.Indicadores;
using Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloFertil.Sensores;
using Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloFertil.TiposAplicacao;
using Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloFertil.TiposControlador;
using Solribex.Maquina.Mensagens.ModuloControlador.DispositivosAplicando;
using Solribex.Maquina.Mensagens.ModuloControlador.DispositivosControlando;
using Solribex.Maquina.Mensagens.ModuloControlador.DispositivosControlando.Dados;
using Solribex.Maquina.Mensagens.ModuloControlador.TiposAplicacao.Dados;
using Solribex.Maquina.Mensagens.ModuloControlador.TiposControlador.Dados;
using Solribex.Maquina.Mensagens.ModuloOperacao.SessoesDoDispositivo;
using Solribex.Maquina.Mensagens.ModuloOperacao.SessoesDoDispositivo.Dados;
using Solribex.Mathematics.Model.Dimensions.Length;
using Solribex.Presentation.View;
using Solribex.Presentation.View.UseCase;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Solribex.Maquina.Controladores.ModeloAplicacao.Fertil.Resources;

namespace Solribex.Maquina.Controladores.ModeloApresentacao.Aplicativos.Fertil.ModuloHidraulicoAplicativo
{
    /// <summary>
    /// Takes an array of controller type identities as input and produces no output value.
    /// </summary>
    public class ModeloApresentacaoConfiguracaoDoseTeoricaHidraulico : PresentationModelBase<IdentidadeTipoControlador[], Solribex.Void>
    {

        private readonly Bus bus;
        private readonly NavigationController navigationController;
        private readonly MessageDialog messageDialog;
        /// <summary>
        /// Set only by the out arguments in OnRunStarting. FuncaoSalvar treats null as "nothing
        /// loaded" and just closes the page.
        /// </summary>
        private DispositivoControlando<ParametroTipoAplicacaoFertil> dispositivoControlando;
        private ICommand comandoVoltar;
        /// <summary>
        /// Backing fields for Dose1 to Dose3. They start at 0 and stay 0 unless a device is loaded.
        /// </summary>
        private float dose1;
        private float dose2;
        private float dose3;
        private ICommand comandoSalvar;
        private ICommand showPopupSalvar;

        public ModeloApresentacaoConfiguracaoDoseTeoricaHidraulico(Bus bus, MessageDialog messageDialog,
                NavigationController navigationController, SynchronizationContext synchronizationContext)
        {
            this.bus = bus;

            this.ComandoSalvar = new SynchronizedCommand(FuncaoSalvar);

            // A no-op until another command is assigned through the public setter. FuncaoSalvar
            // executes whatever is held here after a successful save.
            this.ShowPopupSalvar = new SynchronizedCommand(() => { });

            this.navigationController = navigationController;
            this.messageDialog = messageDialog;
            SynchronizationContext = synchronizationContext;

            this.ComandoVoltar = new SynchronizedCommand(Voltar);

        }

        public ICommand ComandoVoltar
        {
            get => comandoVoltar;
            set
            {
                // Assigning the same command again raises no PropertyChanged.
                if (Equals(comandoVoltar, value)) return;
                comandoVoltar = value;
                OnPropertyChanged(nameof(ComandoVoltar));
            }
        }

        public SynchronizationContext SynchronizationContext { get; }
        public float Dose1
        {
            get => dose1;
            set
            {
                // Exact float comparison: reassigning 10.0 is silent, while 10.0 to 10.5 notifies.
                // Because NaN == NaN is false, assigning NaN always notifies.
                if (dose1 == value) return;
                dose1 = value;
                OnPropertyChanged(nameof(Dose1));
            }
        }
        public float Dose2
        {
            get => dose2;
            set
            {
                if (dose2 == value) return;
                dose2 = value;
                OnPropertyChanged(nameof(Dose2));
            }
        }
        public float Dose3
        {
            get => dose3;
            set
            {
                if (dose3 == value) return;
                dose3 = value;
                OnPropertyChanged(nameof(Dose3));
            }
        }

        public ICommand ComandoSalvar
        {
            get => comandoSalvar;
            set
            {
                if (Equals(comandoSalvar, value)) return;
                comandoSalvar = value;
                OnPropertyChanged(nameof(ComandoSalvar));
            }
        }

        public ICommand ShowPopupSalvar
        {
            get => showPopupSalvar;
            set
            {
                if (Equals(showPopupSalvar, value)) return;
                showPopupSalvar = value;
                OnPropertyChanged(nameof(ShowPopupSalvar));
            }
        }

        /// <summary>
        /// No cleanup is needed when the run finishes.
        /// </summary>
        protected override Task OnRunFinishing()
        {
            return Task.CompletedTask;
        }

        protected override async Task OnRunStarting(IdentidadeTipoControlador[] input)
        {
            // Only the first entry whose application type is Fertil is used. If none matches, the
            // dialog at the end reports it and no device is loaded.
            var tipoControlador = input.FirstOrDefault(x => x.IdentidadeTipoAplicacao == IdentidadeTipoAplicacao.Fertil);
            if (tipoControlador != null)
            {
                // If the session cannot be obtained, the query result text is shown in a dialog.
                var resultadoSessao = await bus.Send(new ObterSessaoDoDispositivo()).WithSync();
                if (resultadoSessao.TryGetValue(out var sessao, out var consultaSessao))
                {
                    // Combines the session's device identity with the chosen controller type. Only
                    // its IdentidadeDispositivo is used below, passed as both device arguments.
                    var identidadeDispositivoControlando = new IdentidadeDispositivoControlando(sessao.Identidade.IdentidadeDispositivo, tipoControlador);

                    // Valor is cast to the Fertil controller type identity that the repository
                    // expects. On success the result is written straight into the
                    // dispositivoControlando field.
                    var resultadoControlando = await RepositorioDispositivoControlandoFertil.Obter(bus,
                        identidadeDispositivoControlando.IdentidadeDispositivo,
                        identidadeDispositivoControlando.IdentidadeDispositivo,
                        (IdentidadeTipoControladorFertil)tipoControlador.Valor).WithSync();

                    if (resultadoControlando.TryGetValue(out dispositivoControlando, out var consultaDispositivoControlando))
                    {
                        // The parameter doses are nullable, so a missing dose shows as 0.
                        Dose1 = dispositivoControlando.Parametros.Dose1.GetValueOrDefault();
                        Dose2 = dispositivoControlando.Parametros.Dose2.GetValueOrDefault();
                        Dose3 = dispositivoControlando.Parametros.Dose3.GetValueOrDefault();
                    }
                    else
                    {
                        // Fallback when the controlling device could not be read: get or
                        // initialize the applying device first, then get or initialize the
                        // controlling device.
                        var resultadoAplicando = await RepositorioDispositivoAplicandoFertil.ObterOuInicializar(bus, identidadeDispositivoControlando.IdentidadeDispositivo, identidadeDispositivoControlando.IdentidadeDispositivo)
                            .WithSync();



                        if (resultadoAplicando.TryGetValue(out var aplicandoFertil, out var consultaDispositivoAplicando))
                        {
                            // Passes a one-element collection holding a 3 metre length.
                            var configurarControladoDispositivoDoAplicando = await RepositorioDispositivoControlandoFertil.ObterOuInicializar(bus, identidadeDispositivoControlando.IdentidadeDispositivo, identidadeDispositivoControlando.IdentidadeDispositivo,
                              (IdentidadeTipoControladorFertil)tipoControlador.Valor,
                              [new Solribex.Mathematics.Model.Dimensions.Length.Metre(3)]
                              ).WithSync();


                            // If either fallback step fails, no message is shown and the Dose
                            // properties keep their current values.
                            if (configurarControladoDispositivoDoAplicando.TryGetValue(out dispositivoControlando, out consultaDispositivoControlando))
                            {
                                Dose1 = dispositivoControlando.Parametros.Dose1.GetValueOrDefault();
                                Dose2 = dispositivoControlando.Parametros.Dose2.GetValueOrDefault();
                                Dose3 = dispositivoControlando.Parametros.Dose3.GetValueOrDefault();
                            }
                        }

                    }
                }
                else
                {
                    await messageDialog.ShowAsync("Sessao do Dispositivo fechada", consultaSessao.ToString()).WithSync();
                }
            }
            else
            {
                await messageDialog.ShowAsync("Não recebeu controlador Fertil").WithSync();
            }

        }

        /// <summary>
        /// Saves the edited doses through the repository and runs ShowPopupSalvar on success. The
        /// page is not popped after a successful save.
        /// </summary>
        private async Task FuncaoSalvar()
        {
            // With no loaded device there is nothing to send, so the page simply closes.
            if (dispositivoControlando == null)
            {
                await navigationController.PopAsync(this).WithSync();
                return;
            }
            // Mutates the cached device's parameters in place, so they hold the edited values even
            // if the save below reports warnings.
            dispositivoControlando.Parametros.Dose1 = Dose1;
            dispositivoControlando.Parametros.Dose2 = Dose2;
            dispositivoControlando.Parametros.Dose3 = Dose3;


            // Alterar returns an AvisosDispositivoControlando value, and Nenhum means no warnings.
            var p = await RepositorioDispositivoControlandoFertil.Alterar(this.bus,
                dispositivoControlando.Identidade.IdentidadeDispositivo,
                dispositivoControlando).WithSync();

            var consulta = p;
            // Any other value shows the error with the warning's text and leaves the page open, so
            // saving again resends the current Dose values.
            if (consulta != AvisosDispositivoControlando.Nenhum)
            {
                await messageDialog.ShowAsync(StringsFertil.ErroAoSalvarODispositivoControlando, consulta.ToString()).WithSync();
                return;
            }
            // Send runs the callback synchronously on the captured context, so ShowPopupSalvar
            // executes on that thread before FuncaoSalvar completes.
            SynchronizationContext.Send(_ =>
            {
                if (consulta == AvisosDispositivoControlando.Nenhum)
                {
                    ShowPopupSalvar.Execute(null);

                }
            }, null);

        }

        /// <summary>
        /// Pops without saving. Edits to the Dose properties reach the device only through
        /// FuncaoSalvar, so they are discarded here.
        /// </summary>
        private async Task Voltar()
        {
            await navigationController.PopAsync(this).WithSync();
        }
    }
}
