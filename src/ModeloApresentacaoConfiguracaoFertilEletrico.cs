/*
 * Presentation model for the electric-motor variant of the fertilizer application configuration.
 * It keeps two copies of the motor controller: a committed copy (ControladorMotorEletrico) and an
 * editable copy (ControladorMotorEletricoEditavel). TaskObterEletronica loads the controlling
 * device through the repository, then queries the motor controller over the bus and seeds both
 * copies with it. TaskAlterarEletronica sends the editable configuration over the bus. On success
 * it promotes the editable copy to committed; on failure it shows the warning and reverts the
 * editable copy. Both tasks return silently when their inputs are missing, so TaskObterEletronica
 * must succeed before TaskAlterarEletronica can do anything.
 */
using Solribex;
using Solribex.Framework.Aplicacao.Messaging;
using Solribex.Maquina.Embarcado.Componentes.Mensagens.ModuloFrequencia.ControladoresMotorEletrico.Dados;
using Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloBase.DispositivosControlando;
using Solribex.Presentation.View;
using System.Threading;
using System.Threading.Tasks;
using Solribex.Maquina.Controladores.Mensagens.DispositivosTrabalhandoPorAplicacao;
using Solribex.Maquina.Controladores.ModeloAplicacao.Fertil.ModeloAplicacaoControlador;
using Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloFertil.TiposAplicacao;
using Solribex.Maquina.Embarcado.Componentes.Mensagens.ModuloFrequencia.ControladoresMotorEletrico;
using Solribex.Maquina.Mensagens.ModuloEmbarcado.Componentes;
using Solribex.Maquina.Mensagens.ModuloCapacidade.ConfiguracaoAplicativos.Dados;
using Solribex.Maquina.Mensagens.ModuloControlador.DispositivosControlando;

namespace Solribex.Maquina.Controladores.ModeloApresentacao.Aplicativos.Fertil
{
    /// <summary>
    /// Representa o modelo de apresentação de uma configuração do aplicativo fertilizacao eletronica para o roteamento.
    /// </summary>
    public class ModeloApresentacaoConfiguracaoFertilEletrico : ModeloApresentacaoConfiguracaoFertil
    {
        /// <summary>
        /// Inicializa uma nova instância da classe <see cref="ModeloApresentacaoConfiguracaoFertilEletrico"/>.
        /// </summary>
        /// <param name="bus">Referencia ao barramento.</param>
        /// <param name="messageDialog">Referência ao gerenciador de diálogo de mensagens.</param>
        /// <param name="synchronizatonContext">Referência ao contexto de sincronização</param>
        /// <param name="navigationController">Referência ao controle de navegação de tela</param>
        /// <param name="monitorDispositivos">Referência ao monitor de dispositivos trabalhando por aplicação</param>
        /// <param name="fetilEletrico">Referência ao modelo aplicação do controlador da fertilizacao eletrica</param>
        public ModeloApresentacaoConfiguracaoFertilEletrico(Bus bus, MessageDialog messageDialog, SynchronizationContext synchronizatonContext, NavigationController navigationController, MonitorDispositivos monitorDispositivos, ModeloAplicacaoControladorFertilMotorEletrico fetilEletrico) : base(bus, messageDialog, synchronizatonContext, navigationController, monitorDispositivos, fetilEletrico)
        {
            // Keeps the reference typed as the electric-motor model, because both tasks need its
            // Controlador and Identidade.
            ModeloAplicacaoControladorFertilMotorEletrico = fetilEletrico;
        }

        /// <summary>
        /// Obtém o modelo aplicação do controlador da fertilizacao eletrica.
        /// </summary>
        public ModeloAplicacaoControladorFertilMotorEletrico ModeloAplicacaoControladorFertilMotorEletrico { get; }

        private ControladorMotorEletrico _controladorMotorEletrico;
        /// <summary>
        /// Obtém ou define o controlador do motor elétrico.
        /// </summary>
        public ControladorMotorEletrico ControladorMotorEletrico
        {
            get => _controladorMotorEletrico;
            set
            {
                // object.Equals treats two nulls, or two values the type considers equal, as
                // unchanged, so no change notification is raised for them.
                if (Equals(_controladorMotorEletrico, value))
                    return;
                _controladorMotorEletrico = value;
                // Raised only after the field is updated, so handlers that read the property see
                // the new value.
                OnPropertyChanged(nameof(ControladorMotorEletrico));
            }
        }

        private ControladorMotorEletrico _controladorMotorEletricoEditavel;
        /// <summary>
        /// Obtém ou define o controlador do motor elétrico editavel.
        /// </summary>
        public ControladorMotorEletrico ControladorMotorEletricoEditavel
        {
            get => _controladorMotorEletricoEditavel;
            set
            {
                // Same rule as the committed copy: an equal assignment, such as the revert in
                // TaskAlterarEletronica when nothing changed, raises no notification.
                if (Equals(_controladorMotorEletricoEditavel, value))
                    return;
                _controladorMotorEletricoEditavel = value;
                OnPropertyChanged(nameof(ControladorMotorEletricoEditavel));
            }
        }

        private DispositivoControlando<ParametroTipoAplicacaoFertil> _dispositivoControlando;
        /// <summary>
        /// Obtém ou define o dispositivo controlando.
        /// </summary>
        public DispositivoControlando<ParametroTipoAplicacaoFertil> DispositivoControlando
        {
            get => _dispositivoControlando;
            set
            {
                // Uses the == operator, unlike the Equals call in the controller setters;
                // TaskObterEletronica relies on the same operator to detect an empty device.
                if (_dispositivoControlando == value)
                    return;
                _dispositivoControlando = value;
                OnPropertyChanged(nameof(DispositivoControlando));
            }
        }

        /// <inheritdoc/>
        protected override IdentidadeConfiguracaoAplicativo IdentidadeConfiguracaoAplicativo => new(IdentidadeAplicativo, 2);

        /// <inheritdoc/>
        protected async override Task TaskAlterarEletronica()
        {
            //0. Validar parâmetros necessários.
            if (ModeloAplicacaoControladorFertilMotorEletrico.Controlador == null) return;
            if (DispositivoControlando == null) return;
            // The motor is addressed through the first section's ComponenteTeorico0; without that
            // component identity there is no target for the configuration message.
            if (DispositivoControlando.Secoes[0].ComponenteTeorico0.IdentidadeComponente == null) return;
            // Skips the send when either copy is missing or the editable Configuracao equals the
            // committed one, so an unedited screen produces no bus traffic.
            if (ControladorMotorEletricoEditavel == null || ControladorMotorEletrico == null || ControladorMotorEletricoEditavel.Configuracao == ControladorMotorEletrico.Configuracao) return;

            //1. Alterar o ControladorMotorEletricoEditavel.
            var aviso = await Bus.Send(new ConfigurarControladorMotorEletrico(ModeloAplicacaoControladorFertilMotorEletrico.Identidade.IdentidadeDispositivo, DispositivoControlando.Secoes[0].ComponenteTeorico0.IdentidadeComponente, ControladorMotorEletricoEditavel.Configuracao)).WithSync();
            //1.1 Apresentar mensagem sobre erro ao alterar e definir o ControladorMotorEletricoEditavel
            if (aviso != AvisosControladorMotorEletrico.Ok)
            {
                // The warning's enum name is used directly as the dialog text.
                await MessageDialog.ShowAsync(aviso.ToString(), "Erro ao Alterar", EventLevel.Error).WithSync();
                // Discards the user's edits so the editable copy again matches what the device
                // last accepted.
                ControladorMotorEletricoEditavel = ControladorMotorEletrico;
                // Returns before the commit step, so the committed copy keeps its previous value.
                return;
            }

            //2. Definir o ControladorMotorEletrico.
            ControladorMotorEletrico = ControladorMotorEletricoEditavel;
        }

        /// <inheritdoc/>
        protected async override Task TaskObterEletronica()
        {
            //0. Validar parâmetros necessários.
            if (ModeloAplicacaoControladorFertilMotorEletrico.Controlador == null) return;
            // Loads only when no device is held or the held one equals a default-constructed
            // instance; once a real device is set, later calls change nothing and do not refresh
            // the controller.
            if (DispositivoControlando == null || DispositivoControlando == new DispositivoControlando<ParametroTipoAplicacaoFertil>())
            {
                //1. DispositivoControlando.
                var obter = await RepositorioDispositivoControlando.Obter<ParametroTipoAplicacaoFertil>(Bus, ModeloAplicacaoControladorFertilMotorEletrico.Identidade.IdentidadeDispositivo, ModeloAplicacaoControladorFertilMotorEletrico.Identidade).WithSync();
                // On failure the method returns without touching DispositivoControlando or either
                // controller copy.
                if (!obter.TryGetValue(out var dispositivoControlando, out _))
                {
                    return;
                }
                // Assigned before the motor query because the next steps read the component
                // identity through this property.
                DispositivoControlando = dispositivoControlando;

                //2. ControladorMotorEletrico.
                if (DispositivoControlando.Secoes[0].ComponenteTeorico0.IdentidadeComponente != null)
                {
                    // Queries the same device and component that TaskAlterarEletronica later
                    // configures, so both tasks target one motor.
                    var obterMotor = await Bus.Send(new ObterControladorMotorEletrico(ModeloAplicacaoControladorFertilMotorEletrico.Identidade.IdentidadeDispositivo, DispositivoControlando.Secoes[0].ComponenteTeorico0.IdentidadeComponente, false, false)).WithSync();
                    // When the query fails, both copies keep their earlier values, possibly null,
                    // and TaskAlterarEletronica then returns early.
                    if (obterMotor.TryGetValue(out var controladorMotorEletrico, out _))
                    {
                        // The chained assignment sets the editable copy first, then the committed
                        // copy, to the same instance, and each setter raises its own notification.
                        // Right after loading, the two configurations therefore compare equal, and
                        // TaskAlterarEletronica sends nothing until the editable one differs.
                        ControladorMotorEletrico = ControladorMotorEletricoEditavel = controladorMotorEletrico;
                    }
                }
            }
        }
    }
}
