/*
 * Backs a configuration screen for a Fertil application. On start it reads the open device
 * session, then fills the motor-test, working-speed, section and product fields from the spreader
 * application device and the Fertil controlling device. The input array of controller types is
 * scanned for the Fertil entry, which picks both the controller label and which controlling device
 * is looked up or created. Fields are bindable properties that notify only when their value
 * changes. Saving writes the edited values back through the same repositories over the bus and
 * then shows either the save popup or an error dialog. Going back only pops this model from
 * navigation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Solribex.Framework.Aplicacao.Messaging;
using Solribex.Framework.Infraestrutura.Ddd;
using Solribex.Maquina.Cadastro.DominioCapacidade.Mensagens.ModuloSpreader.Aplicativos;
using Solribex.Maquina.Cadastro.DominioCapacidade.Mensagens.ModuloSpreader.DispositivoAplicativos;
using Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloBase.DispositivosControlando;
using Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloFertil.Alarmes;
using Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloFertil.DispositivosControlando;
using Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloFertil.Sensores;
using Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloFertil.TiposAplicacao;
using Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloFertil.TiposControlador;
using Solribex.Maquina.Controladores.Mensagens.Fertil.DispositivosAplicando;
using Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloFertil.DispositivosAplicando;
using Solribex.Maquina.Mensagens.ModuloCapacidade.DispositivosAplicativo;
using Solribex.Maquina.Mensagens.ModuloControlador.DispositivosControlando;
using Solribex.Maquina.Mensagens.ModuloControlador.TiposControlador.Dados;
using Solribex.Maquina.Mensagens.ModuloOperacao.SessoesDoDispositivo;
using Solribex.Maquina.Mensagens.ModuloOperacao.SessoesDoDispositivo.Dados;
using Solribex.Presentation.View;
using Solribex.Presentation.View.UseCase;
using Void = Solribex.Void;
using Solribex.Maquina.Controladores.ModeloAplicacao.Fertil.Resources;

namespace Solribex.Maquina.Controladores.ModeloApresentacao.Aplicativos.Fertil.Configuracao.Instalacao.Instalacao
{
    /// <summary>
    /// Input is the set of available controller types; output is Void, so the screen hands no value
    /// back to its caller.
    /// </summary>
    public class ModeloApresentacaoConfiguracaoDoAplicativo : PresentationModelBase<IdentidadeTipoControlador[], Void>
    {
        private readonly Bus bus;
        private readonly MessageDialog messageDialog;
        private readonly NavigationController navigationController;
        /// <summary>
        /// Starts as a fresh instance from the constructor and is replaced by the session's device
        /// identity in OnRunStarting. Load and save both pass it to the repositories, so a save
        /// made before a successful load uses the fresh instance.
        /// </summary>
        private Dominio.Mensagens.ModuloCapacidade.Dados.IdentidadeDispositivo identidadeDispositivo;
        /// <summary>
        /// Set only when a Fertil controller type is present and a repository lookup fills it.
        /// FuncaoSalvar tests it for null to decide whether the product name can be stored.
        /// </summary>
        private DispositivoControlando<ParametroTipoAplicacaoFertil> dispositivoControlando;
        /// <summary>
        /// The synchronization context passed in here is the one FuncaoSalvar later uses to run the
        /// save popup command.
        /// </summary>
        public ModeloApresentacaoConfiguracaoDoAplicativo(Bus bus, MessageDialog messageDialog, NavigationController navigationController, SynchronizationContext synchronizationContext)
        {
            this.bus = bus;
            this.messageDialog = messageDialog;
            this.navigationController = navigationController;
            SynchronizationContext = synchronizationContext;
            this.identidadeDispositivo = new Dominio.Mensagens.ModuloCapacidade.Dados.IdentidadeDispositivo();
            // These defaults show until OnRunStarting loads stored values. TipoControlador and
            // NomeProdutoP1 keep showing "0" when no matching controller type or stored product
            // name exists.
            QuantidadeDeGirosNoTesteMotor = 0;
            RpmNoTesteDoMotor = 0f;
            LarguraDoTrabalho = 0f;
            VelocidadeTeoricaDoTrabalho = 0f;
            QuantidadeSessao = 0;
            TipoControlador = "0";
            NomeProdutoP1 = "0";
            ComandoSalvar = new SynchronizedCommand(
                           FuncaoSalvar,
                           SynchronizationBehavior.Enqueue);
            ComandoVoltar = new SynchronizedCommand(
                            FuncaoVoltar,
                            SynchronizationBehavior.Enqueue);
            // The default save popup command has an empty body. Because its setter raises change
            // notification, a view can swap in a command that shows the popup, and FuncaoSalvar
            // runs it after a successful save.
            ShowPopupSalvar = new SynchronizedCommand(() =>
            {
            }, SynchronizationBehavior.Enqueue);



        }
        private int quantidadeDeGirosNoTesteMotor;

        public int QuantidadeDeGirosNoTesteMotor
        {
            get => quantidadeDeGirosNoTesteMotor;
            set
            {
                // Equal values return early, so reloading the same number raises no
                // PropertyChanged. The float properties compare exactly.
                if (quantidadeDeGirosNoTesteMotor == value) return;

                quantidadeDeGirosNoTesteMotor = value;
                OnPropertyChanged(nameof(QuantidadeDeGirosNoTesteMotor));
            }
        }

        private float rpmNoTesteDoMotor;

        public float RpmNoTesteDoMotor
        {
            get => rpmNoTesteDoMotor;
            set
            {
                if (rpmNoTesteDoMotor == value) return;

                rpmNoTesteDoMotor = value;
                OnPropertyChanged(nameof(RpmNoTesteDoMotor));
            }
        }

        private float larguraDoTrabalho;

        public float LarguraDoTrabalho
        {
            get => larguraDoTrabalho;
            set
            {
                if (larguraDoTrabalho == value) return;

                larguraDoTrabalho = value;
                OnPropertyChanged(nameof(LarguraDoTrabalho));
            }
        }

        private float velocidadeTeoricaDoTrabalho;

        public float VelocidadeTeoricaDoTrabalho
        {
            get => velocidadeTeoricaDoTrabalho;
            set
            {
                if (velocidadeTeoricaDoTrabalho == value) return;

                velocidadeTeoricaDoTrabalho = value;
                OnPropertyChanged(nameof(VelocidadeTeoricaDoTrabalho));
            }
        }

        private int quantidadeSessao;

        public int QuantidadeSessao
        {
            get => quantidadeSessao;
            set
            {
                if (quantidadeSessao == value) return;

                quantidadeSessao = value;
                OnPropertyChanged(nameof(QuantidadeSessao));
            }
        }

        private string tipoControlador;

        public string TipoControlador
        {
            get => tipoControlador;
            set
            {
                // The comparison is ordinal, so "motor" and "Motor" count as different and still
                // notify.
                if (string.Equals(tipoControlador, value, StringComparison.Ordinal)) return;

                tipoControlador = value;
                OnPropertyChanged(nameof(TipoControlador));
            }
        }

        private string nomeProdutoP1;

        public string NomeProdutoP1
        {
            get => nomeProdutoP1;
            set
            {
                if (string.Equals(nomeProdutoP1, value, StringComparison.Ordinal)) return;

                nomeProdutoP1 = value;
                OnPropertyChanged(nameof(NomeProdutoP1));
            }
        }

        private ICommand comandoSalvar;

        public ICommand ComandoSalvar
        {
            get => comandoSalvar;
            set
            {
                // Equals on commands compares instances, so assigning the same command again
                // raises no notification.
                if (Equals(comandoSalvar, value)) return;

                comandoSalvar = value;
                OnPropertyChanged(nameof(ComandoSalvar));
            }
        }

        private ICommand comandoVoltar;

        public ICommand ComandoVoltar
        {
            get => comandoVoltar;
            set
            {
                if (Equals(comandoVoltar, value)) return;

                comandoVoltar = value;
                OnPropertyChanged(nameof(ComandoVoltar));
            }
        }

        private ICommand showPopupSalvar;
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
        /// Captured from the constructor and read-only afterwards.
        /// </summary>
        public SynchronizationContext SynchronizationContext { get; }

        #region Overrides of PresentationModelBase<IdentidadeTipoControlador[],Void>

        protected override async Task OnRunStarting(IdentidadeTipoControlador[] input)
        {
            // Takes the first Fertil entry. It is null when the input has none, and then only the
            // application device fields load. A null input array makes FirstOrDefault throw.
            var identidadeTipoControlador = input.FirstOrDefault(x => x.IdentidadeTipoAplicacao == Solribex.Maquina.Mensagens.ModuloControlador.TiposAplicacao.Dados.IdentidadeTipoAplicacao.Fertil);
            var result = await this.bus.Send(new ObterSessaoDoDispositivo()).WithSync();
            // Without an open session the device to edit is unknown. The warning is shown, the
            // screen is popped, and the method returns before any repository call.
            if (result.TryGetValue(out var consulta, out var aviso))
            {
                this.identidadeDispositivo = consulta.Identidade.IdentidadeDispositivo;
            }
            else
            {
                await this.messageDialog.ShowAsync("Sessao do Dispositivo fechada", aviso.ToString()).WithSync();
                await navigationController.PopAsync(this).WithSync();
                return;
            }

            // Values are read with GetValueOrDefault, so a stored null shows as 0. A failed lookup
            // keeps the constructor defaults and shows no message.
            var consultaDispAplicativo = await RepositorioDispositivoAplicativoSpreader.ObterOuInicializar(bus, identidadeDispositivo, identidadeDispositivo).WithSync();
            if (consultaDispAplicativo.TryGetValue(out var dispositivoAplicativo, out var aviso2))
            {
                RpmNoTesteDoMotor = dispositivoAplicativo.Parametros.RpmCalibracao.GetValueOrDefault();
                VelocidadeTeoricaDoTrabalho = dispositivoAplicativo.Parametros.VelocidadeTeorica.GetValueOrDefault();
                QuantidadeDeGirosNoTesteMotor = dispositivoAplicativo.Parametros.QuantidadeDeGirosNoTesteMotor.GetValueOrDefault();
            }
            if (identidadeTipoControlador != null)
            {

                // Valor is cast to the Fertil controller enum. Any value other than Hidraulico or
                // Eletrico leaves the label at its previous value.
                switch ((IdentidadeTipoControladorFertil)identidadeTipoControlador.Valor)
                {
                    case IdentidadeTipoControladorFertil.Hidraulico:
                        TipoControlador = "Motor Hidráulico";
                        break;
                    case IdentidadeTipoControladorFertil.Eletrico:
                        TipoControlador = "Motor Elétrico";
                        break;
                }
                // First tries to read an existing controlling device for this controller type.
                var  result2 = await RepositorioDispositivoControlandoFertil.Obter(bus, identidadeDispositivo, identidadeDispositivo, (IdentidadeTipoControladorFertil)identidadeTipoControlador.Valor).WithSync();
                if (result2.TryGetValue(out dispositivoControlando, out var avisoControlando))
                {
                    // Section count and total width come from the sections. For example, three
                    // sections of width 1.5 give QuantidadeSessao 3 and LarguraDoTrabalho 4.5. The
                    // widths are summed as Largura.Value and cast to float.
                    QuantidadeSessao = dispositivoControlando.Secoes.Count;
                    LarguraDoTrabalho = (float)dispositivoControlando.Secoes.Sum(x => x.Largura.Value);
                    // A null stored name keeps the current text instead of clearing it.
                    if (dispositivoControlando.Parametros.NomeProdutoP1 != null)
                    {
                        NomeProdutoP1 = dispositivoControlando.Parametros.NomeProdutoP1;
                    }
                }
                else
                {
                    // When no controlling device is found, the applying device is first obtained
                    // or initialized. Only if that succeeds is the controlling device obtained or
                    // initialized, passing a length of 3 metres.
                    var result3 = await RepositorioDispositivoAplicandoFertil.ObterOuInicializar(bus, identidadeDispositivo, identidadeDispositivo).WithSync();
                    if (result3.TryGetValue(out var dispositivoAplicando, out var aviso3))
                    {
                        result2 = await RepositorioDispositivoControlandoFertil.ObterOuInicializar(bus, identidadeDispositivo, identidadeDispositivo, (IdentidadeTipoControladorFertil)identidadeTipoControlador.Valor, new Mathematics.Model.Dimensions.Length.Metre(3)).WithSync();
                        if (result2.TryGetValue(out dispositivoControlando, out var aviso4))
                        {
                            QuantidadeSessao = dispositivoControlando.Secoes.Count;
                            LarguraDoTrabalho = (float)dispositivoControlando.Secoes.Sum(x => x.Largura.Value);
                            if (dispositivoControlando.Parametros.NomeProdutoP1 != null)
                            {
                                NomeProdutoP1 = dispositivoControlando.Parametros.NomeProdutoP1;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// There is nothing to release when the screen finishes.
        /// </summary>
        protected override Task OnRunFinishing()
        {
            return Task.CompletedTask;
        }

        #endregion

        /// <summary>
        /// This is async void, so it can serve as the command's delegate, but callers get no Task
        /// to observe completion or exceptions. It re-reads the application device instead of
        /// reusing the one loaded at start, copies the three edited fields into it and stores it.
        /// </summary>
        private async void FuncaoSalvar()
        {
            var consultaDispAplicativo = await RepositorioDispositivoAplicativoSpreader.ObterOuInicializar(bus, identidadeDispositivo, identidadeDispositivo).WithSync();
            if (consultaDispAplicativo.TryGetValue(out var dispositivoAplicativo, out var aviso2))
            {
                dispositivoAplicativo.Parametros.RpmCalibracao = RpmNoTesteDoMotor;
                dispositivoAplicativo.Parametros.VelocidadeTeorica = VelocidadeTeoricaDoTrabalho;
                dispositivoAplicativo.Parametros.QuantidadeDeGirosNoTesteMotor = QuantidadeDeGirosNoTesteMotor;

                var consultaAlterarApp = await RepositorioDispositivoAplicativoSpreader.Alterar(this.bus, this.identidadeDispositivo, dispositivoAplicativo).WithSync();
            }
            // With no controlling device, the application values stay stored and the screen
            // closes. No popup is shown and no product name is saved.
            if (dispositivoControlando == null)
            {
                await navigationController.PopAsync(this).WithSync();
                return;
            }

            // The device is stored under the identity it carries itself, not under the session
            // field.
            dispositivoControlando.Parametros.NomeProdutoP1 = NomeProdutoP1;
            var p = await RepositorioDispositivoControlandoFertil.Alterar(bus, dispositivoControlando.Identidade.IdentidadeDispositivo, dispositivoControlando).WithSync();
            var consulta = p;
            // Send runs the callback synchronously on the captured context, so the popup command
            // finishes before the error check below runs.
            SynchronizationContext.Send(_ =>
            {
                if (consulta == AvisosDispositivoControlando.Ok)
                {
                    ShowPopupSalvar.Execute(null);
                }

            }, null);
            // Any result other than Ok shows the localized error title with the result's name as
            // the message. The screen stays open after either outcome.
            if (consulta != AvisosDispositivoControlando.Ok)
            {
                await this.messageDialog.ShowAsync(StringsFertil.ErroAoSalvarODispositivoControlando, consulta.ToString()).WithSync();
            }
        }
        /// <summary>
        /// Back pops the screen without writing anything through the repositories.
        /// </summary>
        private async Task FuncaoVoltar()
        {
            await navigationController.PopAsync(this).WithSync();
        }
    }
}
