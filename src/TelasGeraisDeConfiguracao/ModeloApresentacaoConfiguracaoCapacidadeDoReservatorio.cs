/*
 * Backs a configuration screen for three products: their names, tank capacities and alarm levels,
 * read from and written to the Fertil controlling-device record over the bus. OnRunStarting picks
 * the Fertil controller from the input, loads the record (creating it, and the applying-device
 * record, when the read fails), copies its parameters into the bindable properties and, if any
 * capacity is under 1, writes defaults back at once. Each setter runs a change hook that sets
 * IsSalvarEnabled, so the load clears that flag at its end. FuncaoSalvar turns each alarm amount
 * back into a percentage of its capacity and saves the record. Both methods share
 * dispositivoControlando, which stays null until a load succeeds.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Solribex.Framework.Aplicacao.Messaging;
using Solribex.Infraestrutura.Dependency;
using Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloBase.DispositivosControlando;
using Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloFertil.DispositivosAplicando;
using Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloFertil.DispositivosControlando;
using Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloFertil.TiposAplicacao;
using Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloFertil.TiposControlador;
using Solribex.Maquina.Controladores.ModeloAplicacao.Fertil.Resources;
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

namespace Solribex.Maquina.Controladores.ModeloApresentacao.Aplicativos.Fertil.TelasGeraisDeConfiguracao
{
    public class ModeloApresentacaoConfiguracaoCapacidadeDoReservatorio : PresentationModelBase<IdentidadeTipoControlador[], Solribex.Void>
    {
        private readonly Bus bus;
        private readonly MessageDialog messageDialog;
        private readonly NavigationController navigationController;
        /// <summary>
        /// Record loaded by OnRunStarting and changed in place by FuncaoSalvar; while it is null,
        /// saving only closes the screen.
        /// </summary>
        private DispositivoControlando<ParametroTipoAplicacaoFertil> dispositivoControlando;


        [field: NonSerialized]
        private ICommand comandoVoltar;
        [field: NonSerialized]
        private ICommand comandoSalvar;
        [field: NonSerialized]
        private ICommand showPopupSalvar;
        /// <summary>
        /// Product names start at the resource defaults, the same strings used when the record has
        /// no name or the user leaves one blank.
        /// </summary>
        [field: NonSerialized]
        private string nomeProduto1 = StringsFertil.ApresentacaoVelocidadeSimuladaProduto1;
        [field: NonSerialized]
        private string nomeProduto2 = StringsFertil.ApresentacaoVelocidadeSimuladaProduto2;
        [field: NonSerialized]
        private string nomeProduto3 = StringsFertil.ApresentacaoVelocidadeSimuladaProduto3;
        [field: NonSerialized]
        private float capacidadeDoTanque1;
        [field: NonSerialized]
        private float capacidadeDoTanque2;
        [field: NonSerialized]
        private float capacidadeDoTanque3;
        [field: NonSerialized]
        private float kgNivelAlarmeP1;
        [field: NonSerialized]
        private float kgNivelAlarmeP2;
        [field: NonSerialized]
        private float kgNivelAlarmeP3;
        [field: NonSerialized]
        private bool isSalvarEnabled;

        public ModeloApresentacaoConfiguracaoCapacidadeDoReservatorio(
            Bus bus,
            MessageDialog messageDialog,
            NavigationController navigationController)
        {
            this.bus = bus;
            this.messageDialog = messageDialog;
            this.navigationController = navigationController;

            ComandoVoltar = new SynchronizedCommand(FuncaoVoltar);
            ComandoSalvar = new SynchronizedCommand(FuncaoSalvar);
            // Starts as a no-op; FuncaoSalvar executes whatever command this property holds after
            // a successful save, so a replacement assigned here is how the confirmation is shown.
            ShowPopupSalvar = new SynchronizedCommand(() => { });
        }

        public ICommand ComandoVoltar
        {
            get => this.comandoVoltar;
            set
            {
                if (Equals(this.comandoVoltar, value)) return;
                this.comandoVoltar = value;
                OnPropertyChanged();
            }
        }

        public ICommand ComandoSalvar
        {
            get => this.comandoSalvar;
            set
            {
                if (Equals(this.comandoSalvar, value)) return;
                this.comandoSalvar = value;
                OnPropertyChanged();
            }
        }

        public ICommand ShowPopupSalvar
        {
            get => this.showPopupSalvar;
            set
            {
                if (Equals(this.showPopupSalvar, value)) return;
                this.showPopupSalvar = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// The change hook runs before OnPropertyChanged, so the IsSalvarEnabled notification for
        /// an edit is raised before the name's own notification.
        /// </summary>
        public string NomeProduto1
        {
            get => this.nomeProduto1;
            set
            {
                if (string.Equals(this.nomeProduto1, value, StringComparison.Ordinal)) return;
                this.nomeProduto1 = value;
                this.OnNomeProduto1Changed();
                OnPropertyChanged();
            }
        }

        public string NomeProduto2
        {
            get => this.nomeProduto2;
            set
            {
                if (string.Equals(this.nomeProduto2, value, StringComparison.Ordinal)) return;
                this.nomeProduto2 = value;
                this.OnNomeProduto2Changed();
                OnPropertyChanged();
            }
        }

        public string NomeProduto3
        {
            get => this.nomeProduto3;
            set
            {
                if (string.Equals(this.nomeProduto3, value, StringComparison.Ordinal)) return;
                this.nomeProduto3 = value;
                this.OnNomeProduto3Changed();
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Capacity and alarm setters compare floats exactly; the hook can assign the property
        /// again, so setting -5 stores -5, the hook re-enters with 5, and two PropertyChanged
        /// events are raised for this property, the last with the value 5.
        /// </summary>
        public float CapacidadeDoTanque1
        {
            get => this.capacidadeDoTanque1;
            set
            {
                if (this.capacidadeDoTanque1 == value) return;
                this.capacidadeDoTanque1 = value;
                this.OnCapacidadeDoTanque1Changed();
                OnPropertyChanged();
            }
        }

        public float CapacidadeDoTanque2
        {
            get => this.capacidadeDoTanque2;
            set
            {
                if (this.capacidadeDoTanque2 == value) return;
                this.capacidadeDoTanque2 = value;
                this.OnCapacidadeDoTanque2Changed();
                OnPropertyChanged();
            }
        }

        public float CapacidadeDoTanque3
        {
            get => this.capacidadeDoTanque3;
            set
            {
                if (this.capacidadeDoTanque3 == value) return;
                this.capacidadeDoTanque3 = value;
                this.OnCapacidadeDoTanque3Changed();
                OnPropertyChanged();
            }
        }

        public float KgNivelAlarmeP1
        {
            get => this.kgNivelAlarmeP1;
            set
            {
                if (this.kgNivelAlarmeP1 == value) return;
                this.kgNivelAlarmeP1 = value;
                this.OnKgNivelAlarmeP1Changed();
                OnPropertyChanged();
            }
        }

        public float KgNivelAlarmeP2
        {
            get => this.kgNivelAlarmeP2;
            set
            {
                if (this.kgNivelAlarmeP2 == value) return;
                this.kgNivelAlarmeP2 = value;
                this.OnKgNivelAlarmeP2Changed();
                OnPropertyChanged();
            }
        }

        public float KgNivelAlarmeP3
        {
            get => this.kgNivelAlarmeP3;
            set
            {
                if (this.kgNivelAlarmeP3 == value) return;
                this.kgNivelAlarmeP3 = value;
                this.OnKgNivelAlarmeP3Changed();
                OnPropertyChanged();
            }
        }


        public bool IsSalvarEnabled
        {
            get => this.isSalvarEnabled;
            set
            {
                if (this.isSalvarEnabled == value) return;
                this.isSalvarEnabled = value;
                OnPropertyChanged();
            }
        }
        protected override async Task OnRunStarting(IdentidadeTipoControlador[] input)
        {
            // Only the first identity whose application type is Fertil is used; the rest of the
            // array is ignored, and with none the error dialog below is shown.
            var identidadeSessao = input.FirstOrDefault(x => x.IdentidadeTipoAplicacao == IdentidadeTipoAplicacao.Fertil);

            if (identidadeSessao != null)
            {
                // The current device session supplies the device identity; if it cannot be
                // obtained, the user sees the returned warnings and the screen stays empty.
                var repositorioDispositivoControlando = await bus.Send(new ObterSessaoDoDispositivo());

                if (!repositorioDispositivoControlando.TryGetValue(out var sessaoDoDispositivo, out var avisosObter))
                {
                    await this.messageDialog.ShowAsync("Sessao do Dispositivo fechada", avisosObter.ToString(),
                        EventLevel.Error);
                    return;
                }

                var identidadeDispositivoControlando = new IdentidadeDispositivoControlando(sessaoDoDispositivo.Identidade.IdentidadeDispositivo,
                    identidadeSessao);

                
                // First tries to read the existing controlling-device record for this device and
                // Fertil controller type.
                var resposta = await RepositorioDispositivoControlandoFertil.Obter(bus,
                    identidadeDispositivoControlando.IdentidadeDispositivo,
                    identidadeDispositivoControlando.IdentidadeDispositivo,
                    (IdentidadeTipoControladorFertil)identidadeSessao.Valor);

                if (!resposta.TryGetValue(out this.dispositivoControlando, out var avisos))
                {
                    // When the read fails, the applying-device record is made to exist before the
                    // controlling one is created; if that step fails, the method returns without a
                    // message.
                    var dispositivoAplicando = await RepositorioDispositivoAplicandoFertil.ObterOuInicializar(bus,
                        identidadeDispositivoControlando.IdentidadeDispositivo,
                        identidadeDispositivoControlando.IdentidadeDispositivo);

                    if (!dispositivoAplicando.TryGetValue(out _, out _)) return;


                    // Creates the controlling-device record, or reads it if it now exists; a
                    // failure here also returns silently.
                    var respostaDispositivoControlando = await RepositorioDispositivoControlandoFertil.ObterOuInicializar(
                        bus,
                        identidadeDispositivoControlando.IdentidadeDispositivo,
                        identidadeDispositivoControlando.IdentidadeDispositivo,
                        (IdentidadeTipoControladorFertil)identidadeSessao.Valor,[new Metre(3)]);

                    if (!respostaDispositivoControlando.TryGetValue(out this.dispositivoControlando, out avisos)) return;
                }

                // Reached with a null record only if a lookup reported success without a value;
                // the screen then closes itself instead of showing empty fields.
                if (this.dispositivoControlando == null)
                {
                    await this.navigationController.PopAsync(this);
                    return;
                }


                // Assigning through the properties runs their hooks, so these lines turn
                // IsSalvarEnabled on; null names fall back to the default strings.
                NomeProduto1 = this.dispositivoControlando.Parametros.NomeProdutoP1 ??
                               StringsFertil.ApresentacaoVelocidadeSimuladaProduto1;
                NomeProduto2 = this.dispositivoControlando.Parametros.NomeProdutoP2 ??
                               StringsFertil.ApresentacaoVelocidadeSimuladaProduto2;
                NomeProduto3 = this.dispositivoControlando.Parametros.NomeProdutoP3 ??
                               StringsFertil.ApresentacaoVelocidadeSimuladaProduto3;
                // Unset capacities become 0, which triggers the default block below.
                CapacidadeDoTanque1 = this.dispositivoControlando.Parametros.CapacidadeDoTanqueP1.GetValueOrDefault();
                CapacidadeDoTanque2 = this.dispositivoControlando.Parametros.CapacidadeDoTanqueP2.GetValueOrDefault();
                CapacidadeDoTanque3 = this.dispositivoControlando.Parametros.CapacidadeDoTanqueP3.GetValueOrDefault();
                // The product is computed in decimal and is null when either the capacity or the
                // percentage is unset, giving 0. Example: capacity 1500 and 12.5 percent give 1500
                // * 12.5 / 100 = 187.5.
                var result = (decimal?)this.dispositivoControlando.Parametros.CapacidadeDoTanqueP1 *
                             (decimal?)this.dispositivoControlando.Parametros.PorcentagemNivelDoAlarmeP1 / 100;
                KgNivelAlarmeP1 = result.HasValue ? (float)Math.Round(result.Value, 2) : 0.0f;
                result = (decimal?)this.dispositivoControlando.Parametros.CapacidadeDoTanqueP2 *
                         (decimal?)this.dispositivoControlando.Parametros.PorcentagemNivelDoAlarmeP2 / 100;
                KgNivelAlarmeP2 = result.HasValue ? (float)Math.Round(result.Value, 2) : 0.0f;
                result = (decimal?)this.dispositivoControlando.Parametros.CapacidadeDoTanqueP3 *
                         (decimal?)this.dispositivoControlando.Parametros.PorcentagemNivelDoAlarmeP3 / 100;
                KgNivelAlarmeP3 = result.HasValue ? (float)Math.Round(result.Value, 2) : 0.0f;

                // The non-short-circuit OR evaluates all three comparisons; if any capacity is
                // under 1, only those below 1 become 1000, while the others are still written back
                // unchanged.
                if (CapacidadeDoTanque1 < 1 | CapacidadeDoTanque2 < 1 | CapacidadeDoTanque3 < 1)
                {
                    if (CapacidadeDoTanque1 < 1)
                        CapacidadeDoTanque1 = 1000;
                    if (CapacidadeDoTanque2 < 1)
                        CapacidadeDoTanque2 = 1000;
                    if (CapacidadeDoTanque3 < 1)
                        CapacidadeDoTanque3 = 1000;

                    this.dispositivoControlando.Parametros.CapacidadeDoTanqueP1 = CapacidadeDoTanque1;
                    this.dispositivoControlando.Parametros.CapacidadeDoTanqueP2 = CapacidadeDoTanque2;
                    this.dispositivoControlando.Parametros.CapacidadeDoTanqueP3 = CapacidadeDoTanque3;

                    // Alarm seeding happens only inside this block, so a zero alarm with every
                    // capacity at 1 or more is left as 0. Seeded case: percentage set to 10, so
                    // capacity 1000 gives 1000 * 10 / 100 = 100.
                    if (KgNivelAlarmeP1 < 1)
                    {
                        float porcent1;
                        porcent1 = 10;
                        this.dispositivoControlando.Parametros.PorcentagemNivelDoAlarmeP1 = porcent1;
                        // The float times the nullable percentage yields a nullable float; the
                        // percentage was just set to 10, so the 0 fallback is not taken here.
                        KgNivelAlarmeP1 = (CapacidadeDoTanque1 * this.dispositivoControlando.Parametros.PorcentagemNivelDoAlarmeP1) / 100 ?? 0.0f;
                    }

                    if (KgNivelAlarmeP2 < 1)
                    {
                        float porcent2;
                        porcent2 = 10;
                        this.dispositivoControlando.Parametros.PorcentagemNivelDoAlarmeP2 = porcent2;
                        KgNivelAlarmeP2 = (CapacidadeDoTanque2 * this.dispositivoControlando.Parametros.PorcentagemNivelDoAlarmeP2) / 100 ?? 0.0f;
                    }

                    if (KgNivelAlarmeP3 < 1)
                    {
                        float porcent3;
                        porcent3 = 10;
                        this.dispositivoControlando.Parametros.PorcentagemNivelDoAlarmeP3 = porcent3;
                        KgNivelAlarmeP3 = (CapacidadeDoTanque3 * this.dispositivoControlando.Parametros.PorcentagemNivelDoAlarmeP3) / 100 ?? 0.0f;
                    }

                    // The defaults are persisted immediately, without waiting for the user to
                    // save; the result of this call is not inspected.
                    await RepositorioDispositivoControlandoFertil.Alterar(bus, this.dispositivoControlando.Identidade.IdentidadeDispositivo,
                        this.dispositivoControlando);
                }
            }
            else
            {
                await this.messageDialog.ShowAsync("Não recebeu controlador Fertil", null,
                    EventLevel.Error);
            }

            // The property assignments above turned IsSalvarEnabled on, so it is reset here to
            // show nothing is pending; the early returns above skip this line.
            IsSalvarEnabled = false;
        }

        private async Task FuncaoVoltar()
        {
            await this.navigationController.PopAsync(this);
        }

        /// <summary>
        /// Copies the edited values into the loaded record and saves it; alarm amounts are stored
        /// as percentages, so this is the inverse of the conversion in OnRunStarting.
        /// </summary>
        private async Task FuncaoSalvar()
        {
            if (this.dispositivoControlando == null)
            {
                await this.navigationController.PopAsync(this);
                return;
            }

            // Blank or whitespace-only names are saved as the default product names rather than as
            // empty text.
            this.dispositivoControlando.Parametros.NomeProdutoP1 =
                string.IsNullOrWhiteSpace(NomeProduto1)
                    ? StringsFertil.ApresentacaoVelocidadeSimuladaProduto1
                    : NomeProduto1;
            this.dispositivoControlando.Parametros.NomeProdutoP2 =
                string.IsNullOrWhiteSpace(NomeProduto2)
                    ? StringsFertil.ApresentacaoVelocidadeSimuladaProduto2
                    : NomeProduto2;
            this.dispositivoControlando.Parametros.NomeProdutoP3 =
                string.IsNullOrWhiteSpace(NomeProduto3)
                    ? StringsFertil.ApresentacaoVelocidadeSimuladaProduto3
                    : NomeProduto3;
            this.dispositivoControlando.Parametros.CapacidadeDoTanqueP1 = CapacidadeDoTanque1;
            this.dispositivoControlando.Parametros.CapacidadeDoTanqueP2 = CapacidadeDoTanque2;
            this.dispositivoControlando.Parametros.CapacidadeDoTanqueP3 = CapacidadeDoTanque3;
            // Percentage = amount / capacity * 100, clamped to 0..100. Example: 150 of 1000 gives
            // 15; 1200 of 1000 gives 120, saved as 100. A capacity of 0 saves 0 and skips the
            // division.
            this.dispositivoControlando.Parametros.PorcentagemNivelDoAlarmeP1 =
                CapacidadeDoTanque1 > 0 ? Math.Clamp(KgNivelAlarmeP1 / CapacidadeDoTanque1 * 100, 0, 100) : 0;
            this.dispositivoControlando.Parametros.PorcentagemNivelDoAlarmeP2 =
                CapacidadeDoTanque2 > 0 ? Math.Clamp(KgNivelAlarmeP2 / CapacidadeDoTanque2 * 100, 0, 100) : 0;
            this.dispositivoControlando.Parametros.PorcentagemNivelDoAlarmeP3 =
                CapacidadeDoTanque3 > 0 ? Math.Clamp(KgNivelAlarmeP3 / CapacidadeDoTanque3 * 100, 0, 100) : 0;
            
            // Alterar returns a warnings value; Nenhum means the save went through.
            var resposta = await RepositorioDispositivoControlandoFertil.Alterar(bus,
                this.dispositivoControlando.Identidade.IdentidadeDispositivo, this.dispositivoControlando);

            // On failure the dialog shows the warning and the method returns before clearing
            // IsSalvarEnabled, so the user can try again.
            if (resposta == AvisosDispositivoControlando.Nenhum) ShowPopupSalvar.Execute(null);
            else
            {
                await this.messageDialog.ShowAsync(StringsFertil.ErroAoSalvarODispositivoControlando, resposta.ToString(), EventLevel.Error);
                return;
            }
            
            // Only reached after a successful save, marking the screen as having no pending
            // changes.
            IsSalvarEnabled = false;
        }


        /// <summary>
        /// A blank name does not enable saving, yet it is still stored in the property;
        /// FuncaoSalvar replaces it with the default when something else triggers a save.
        /// </summary>
        private void OnNomeProduto1Changed()
        {
            if (string.IsNullOrWhiteSpace(NomeProduto1) || string.IsNullOrEmpty(NomeProduto1)) return;
            IsSalvarEnabled = true;
        }

        private void OnNomeProduto2Changed()
        {
            if (string.IsNullOrWhiteSpace(NomeProduto2) || string.IsNullOrEmpty(NomeProduto2)) return;
            IsSalvarEnabled = true;
        }

        private void OnNomeProduto3Changed()
        {
            if (string.IsNullOrWhiteSpace(NomeProduto3) || string.IsNullOrEmpty(NomeProduto3)) return;
            IsSalvarEnabled = true;
        }

        /// <summary>
        /// A negative capacity is replaced by its absolute value through the setter, which
        /// re-enters this hook with the positive value; zero is accepted as is. Any change,
        /// including one from the load, enables saving.
        /// </summary>
        private void OnCapacidadeDoTanque1Changed()
        {
            if (CapacidadeDoTanque1 < 0)
            {
                CapacidadeDoTanque1 = Math.Abs(CapacidadeDoTanque1);
            }
            IsSalvarEnabled = true;
        }
        
        private void OnCapacidadeDoTanque2Changed()
        {
            if (CapacidadeDoTanque2 < 0)
            {
                CapacidadeDoTanque2 = Math.Abs(CapacidadeDoTanque2);
            }
            IsSalvarEnabled = true;
        }
        
        private void OnCapacidadeDoTanque3Changed()
        {
            if (CapacidadeDoTanque3 < 0)
            {
                CapacidadeDoTanque3 = Math.Abs(CapacidadeDoTanque3);
            }
            IsSalvarEnabled = true;
        }
        
        /// <summary>
        /// Negative alarm amounts are flipped positive the same way; there is no upper bound here,
        /// since FuncaoSalvar clamps the derived percentage to 100 instead.
        /// </summary>
        private void OnKgNivelAlarmeP1Changed()
        {
            if (KgNivelAlarmeP1 < 0)
            {
                KgNivelAlarmeP1 = Math.Abs(KgNivelAlarmeP1);
            }
            IsSalvarEnabled = true;
        }
        
        private void OnKgNivelAlarmeP2Changed()
        {
            if (KgNivelAlarmeP2 < 0)
            {
                KgNivelAlarmeP2 = Math.Abs(KgNivelAlarmeP2);
            }
            IsSalvarEnabled= true;
        }
        
        private void OnKgNivelAlarmeP3Changed()
        {
            if (KgNivelAlarmeP3 < 0)
            {
                KgNivelAlarmeP3 = Math.Abs(KgNivelAlarmeP3);
            }
            IsSalvarEnabled = true;
        }
    }
}
