/*
 * Loads the motor control parameters of the fertilizer controlling device for the current device
 * session, shows them as bindable properties, and writes edits back on save. OnRunStarting takes
 * the Fertil controller type from its input and asks the bus for the device session. It then
 * fetches the controlling device, or initializes it when the fetch fails, and copies each stored
 * P1 parameter into its property. FuncaoSalvar copies the properties back into the same held
 * device object and sends the update. The field dispositivoControlando is the state shared between
 * loading and saving.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Solribex.Dominio.Mensagens.ModuloCapacidade.Dados;
using Solribex.Framework.Aplicacao.Messaging;
using Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloBase.DispositivosControlando;
using Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloFertil.DispositivosAplicando;
using Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloFertil.DispositivosControlando;
using Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloFertil.TiposAplicacao;
using Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloFertil.TiposControlador;
using Solribex.Maquina.Mensagens.ModuloControlador.DispositivosAplicando;
using Solribex.Maquina.Mensagens.ModuloControlador.DispositivosControlando;
using Solribex.Maquina.Mensagens.ModuloControlador.TiposControlador.Dados;
using Solribex.Maquina.Mensagens.ModuloOperacao.SessoesDoDispositivo;
using Solribex.Maquina.Mensagens.ModuloOperacao.SessoesDoDispositivo.Dados;
using Solribex.Mathematics.Model.Dimensions.Length;
using Solribex.Presentation.View;
using Solribex.Presentation.View.UseCase;
using Solribex.Maquina.Controladores.ModeloAplicacao.Fertil.Resources;

namespace Solribex.Maquina.Controladores.ModeloApresentacao.Aplicativos.Fertil.Configuracao.Manutencao
{
    public partial class ModeloApresentacaoConfiguracaoMotor : PresentationModelBase<IdentidadeTipoControlador[],
        Void>
    {
        /// <summary>
        /// Bus used both for the session query and for every repository call made by loading and
        /// saving.
        /// </summary>
        private readonly Bus bus;

        /// <summary>
        /// Lets FuncaoSalvar, which runs on a background thread, run ShowPopupSalvar on this
        /// context's thread.
        /// </summary>
        private readonly SynchronizationContext synchronizationContext;

        private readonly MessageDialog messageDialog;

        private readonly NavigationController navigationController;

        /// <summary>
        /// Set from the device session in OnRunStarting and passed as both identity arguments to
        /// the repositories.
        /// </summary>
        private IdentidadeDispositivo identidadeDispositivo;

        /// <summary>
        /// Stays null until a fetch or initialization succeeds; FuncaoSalvar checks it before
        /// writing anything.
        /// </summary>
        private DispositivoControlando<ParametroTipoAplicacaoFertil>? dispositivoControlando;

        private ICommand? comandoVoltar;

        private ICommand? comandoSalvar;

        private ICommand? showPopupSalvar;

        /// <summary>
        /// Count of sections in the loaded controlling device; it is shown but never written back
        /// on save.
        /// </summary>
        private int numMotores;

        /// <summary>
        /// These five values start at 0 and are overwritten only by stored parameters that have a
        /// value, so a missing parameter shows 0 and is saved as 0.
        /// </summary>
        private float quantidadePulsosPorVolta;

        private float proporcional;

        private float integral;

        private float derivativo;

        private float potenciaInicial;

        public ModeloApresentacaoConfiguracaoMotor(Bus bus,
            SynchronizationContext synchronizationContext, MessageDialog messageDialog,
            NavigationController navigationController)
        {
            this.bus = bus;
            this.synchronizationContext = synchronizationContext;
            this.messageDialog = messageDialog;
            this.navigationController = navigationController;
            // Both commands run their handlers on a background thread, which is why the save
            // result is marshalled back through synchronizationContext.
            this.ComandoVoltar =
                new SynchronizedCommand(FuncaoVoltar, SynchronizationBehavior.BackgroundThread);
            this.ComandoSalvar =
                new SynchronizedCommand(FuncaoSalvar, SynchronizationBehavior.BackgroundThread);
            // The default command has an empty body, so a successful save shows nothing until
            // another command is assigned through the public setter.
            this.ShowPopupSalvar = new SynchronizedCommand(() => { }, SynchronizationBehavior.BackgroundThread);
        }

        public ICommand? ComandoVoltar
        {
            get => this.comandoVoltar;
            set
            {
                // Skips assignment and change notification when the same command is set again.
                if (Equals(this.comandoVoltar, value))
                    return;
                this.comandoVoltar = value;
                this.OnPropertyChanged();
            }
        }

        public ICommand? ComandoSalvar
        {
            get => this.comandoSalvar;
            set
            {
                if (Equals(this.comandoSalvar, value))
                    return;
                this.comandoSalvar = value;
                this.OnPropertyChanged();
            }
        }

        public ICommand? ShowPopupSalvar
        {
            get => this.showPopupSalvar;
            set
            {
                if (Equals(this.showPopupSalvar, value))
                    return;
                this.showPopupSalvar = value;
                this.OnPropertyChanged();
            }
        }

        public int NumMotores
        {
            get => numMotores;
            set
            {
                if (numMotores == value)
                    return;
                numMotores = value;
                OnPropertyChanged();
            }
        }

        public float QuantidadePulsosPorVolta
        {
            get => quantidadePulsosPorVolta;
            set
            {
                // Exact float comparison, so the change event is raised only when the new value
                // differs from the stored one.
                if (quantidadePulsosPorVolta == value)
                    return;
                quantidadePulsosPorVolta = value;
                OnPropertyChanged();
            }
        }

        public float Proporcional
        {
            get => proporcional;
            set
            {
                if (proporcional == value)
                    return;
                proporcional = value;
                OnPropertyChanged();
            }
        }

        public float Integral
        {
            get => integral;
            set
            {
                if (integral == value)
                    return;
                integral = value;
                OnPropertyChanged();
            }
        }

        public float Derivativo
        {
            get => derivativo;
            set
            {
                if (derivativo == value)
                    return;
                derivativo = value;
                OnPropertyChanged();
            }
        }

        public float PotenciaInicial
        {
            get => potenciaInicial;
            set
            {
                if (potenciaInicial == value)
                    return;
                potenciaInicial = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// There is nothing to release or save when the page closes.
        /// </summary>
        protected override Task OnRunFinishing() =>
            Task.CompletedTask;

        protected override async Task OnRunStarting(IdentidadeTipoControlador[] input)
        {
            // Returns null when no Fertil type is in the input; loading is then skipped and all
            // properties keep their defaults.
            var tipoControladorFertil = input.FirstOrDefault(x =>
                x.IdentidadeTipoAplicacao == Maquina.Mensagens.ModuloControlador.TiposAplicacao.Dados.IdentidadeTipoAplicacao.Fertil);
            var consultaSessao = await bus.Send(new ObterSessaoDoDispositivo()).WithSync();
            // When no session is open, an information dialog shows the warning text and the method
            // returns early. The final zero check is then skipped and dispositivoControlando stays
            // null.
            if (!consultaSessao.TryGetValue(out var sessaoDoDispositivo, out var avisoS)) {
                await messageDialog.ShowAsync("Sessao do Dispositivo fechada", avisoS.ToString(),
                    EventLevel.Information);
                return;
            }

            this.identidadeDispositivo = sessaoDoDispositivo.Identidade.IdentidadeDispositivo;
            if (tipoControladorFertil != null) {
                // The device identity is passed twice, together with the input's Valor cast to the
                // Fertil controller type.
                var consulta = await RepositorioDispositivoControlandoFertil.Obter(bus,
                    identidadeDispositivo,
                    identidadeDispositivo,
                    (IdentidadeTipoControladorFertil)tipoControladorFertil.Valor);
                // The out argument writes straight into the field, so a successful query makes the
                // device available to FuncaoSalvar.
                if (consulta.TryGetValue(out this.dispositivoControlando,
                        out var aviso)) {
                    // For example, a device with 4 sections shows 4 motors.
                    NumMotores = dispositivoControlando.Secoes.Count;
                    // A null parameter leaves the current property value in place instead of
                    // clearing it.
                    if (dispositivoControlando.Parametros.QuantidadePulsosPorVoltaP1.HasValue) {
                        QuantidadePulsosPorVolta = dispositivoControlando.Parametros.QuantidadePulsosPorVoltaP1.Value;
                    }

                    if (dispositivoControlando.Parametros.ProporcionalP1.HasValue) {
                        Proporcional = dispositivoControlando.Parametros.ProporcionalP1.Value;
                    }

                    if (dispositivoControlando.Parametros.IntegralP1.HasValue) {
                        Integral = dispositivoControlando.Parametros.IntegralP1.Value;
                    }

                    if (dispositivoControlando.Parametros.DerivativaP1.HasValue) {
                        Derivativo = dispositivoControlando.Parametros.DerivativaP1.Value;
                    }

                    if (dispositivoControlando.Parametros.AberturaInicialValvulaP1.HasValue) {
                        PotenciaInicial = dispositivoControlando.Parametros.AberturaInicialValvulaP1.Value;
                    }
                }
                else {
                    // criar dados
                    var consultaD = await RepositorioDispositivoAplicandoFertil.ObterOuInicializar(bus, identidadeDispositivo, identidadeDispositivo);
                    // This branch runs when the fetch fails. It first obtains or initializes the
                    // applying device, then the controlling device, passing a length of 3 metres
                    // to that initialization.
                    var consultaC = await RepositorioDispositivoControlandoFertil.ObterOuInicializar(bus,
                        sessaoDoDispositivo.Identidade.IdentidadeDispositivo,
                        sessaoDoDispositivo.Identidade.IdentidadeDispositivo,
                        (IdentidadeTipoControladorFertil)tipoControladorFertil.Valor, 
                        new Metre(3));
                    // Same copy as the found branch. If this initialization also fails, nothing is
                    // copied and no message is shown.
                    if (consultaC.TryGetValue(out this.dispositivoControlando, out var avisoC)) {
                        NumMotores = dispositivoControlando.Secoes.Count;
                        if (dispositivoControlando.Parametros.QuantidadePulsosPorVoltaP1.HasValue) {
                            QuantidadePulsosPorVolta = dispositivoControlando.Parametros.QuantidadePulsosPorVoltaP1.Value;
                        }

                        if (dispositivoControlando.Parametros.ProporcionalP1.HasValue) {
                            Proporcional = dispositivoControlando.Parametros.ProporcionalP1.Value;
                        }

                        if (dispositivoControlando.Parametros.IntegralP1.HasValue) {
                            Integral = dispositivoControlando.Parametros.IntegralP1.Value;
                        }

                        if (dispositivoControlando.Parametros.DerivativaP1.HasValue) {
                            Derivativo = dispositivoControlando.Parametros.DerivativaP1.Value;
                        }

                        if (dispositivoControlando.Parametros.AberturaInicialValvulaP1.HasValue) {
                            PotenciaInicial = dispositivoControlando.Parametros.AberturaInicialValvulaP1.Value;
                        }
                    }
                }
            }

            // Runs after every successful session lookup, including when no Fertil type was found.
            await CheckIfAllConfigurationsAreZero().WithSync();
        }

        /// <summary>
        /// Leaves the page without writing any parameters.
        /// </summary>
        private async Task FuncaoVoltar() =>
            await navigationController.PopAsync(this).WithSync();

        private async Task FuncaoSalvar()
        {
            // Nothing was loaded, so there is nothing to save and the page is simply closed.
            if (dispositivoControlando == null) {
                await navigationController.PopAsync(this).WithSync();
                return;
            }

            // The held object is changed in place before the update is sent, so after a failed
            // save it already holds the edited values.
            dispositivoControlando.Parametros.QuantidadePulsosPorVoltaP1 = QuantidadePulsosPorVolta;
            dispositivoControlando.Parametros.ProporcionalP1 =Proporcional;
            dispositivoControlando.Parametros.IntegralP1 =Integral;
            dispositivoControlando.Parametros.DerivativaP1 =Derivativo;
            dispositivoControlando.Parametros.AberturaInicialValvulaP1 = PotenciaInicial;
            // Returns a warning code. Only ParametroEncontrado_DispositivoControlandoAlterado
            // counts as success.
            var avisosAlteracao = await RepositorioDispositivoControlandoFertil.Alterar(bus, dispositivoControlando.
                    Identidade.IdentidadeDispositivo,
                dispositivoControlando).WithSync();
            // Send runs the delegate synchronously on the context's thread, so the popup command
            // has run before the failure check below.
            synchronizationContext.Send(_ => {
                if (avisosAlteracao == AvisosDispositivoControlando.ParametroEncontrado_DispositivoControlandoAlterado) {
                    ShowPopupSalvar.Execute(null);
                }
            }, null);
            // Any other code shows an error dialog with the code's name. On both outcomes the page
            // stays open.
            if (avisosAlteracao != AvisosDispositivoControlando.ParametroEncontrado_DispositivoControlandoAlterado)
                await messageDialog.ShowAsync(StringsFertil.ErroAoSalvarODispositivoControlando, avisosAlteracao.ToString()).WithSync();
        }
    }
}
