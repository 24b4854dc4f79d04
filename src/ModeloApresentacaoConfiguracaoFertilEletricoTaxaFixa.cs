/*
 * Backs a fertilizer configuration screen whose application controller drives an electric motor at
 * a fixed rate. It exposes the motor controller, an editable motor controller and the
 * device-controlling record as bindable properties. Each setter skips equal values and raises a
 * change notification otherwise, so bindings refresh only on real changes. TaskObterEletronica
 * fills these properties over the message bus in two steps: it first fetches the controlling
 * device for the application controller's identity, then uses the component identity in that
 * device's first section to request the motor controller.
 */
using System.Threading;
using System.Threading.Tasks;
using Solribex;
using Solribex.Framework.Aplicacao.Messaging;
using Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloBase.DispositivosControlando;
using Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloFertil.TiposAplicacao;
using Solribex.Maquina.Controladores.ModeloAplicacao.Fertil.ModeloAplicacaoControlador;
using Solribex.Maquina.Embarcado.Componentes.Mensagens.ModuloFrequencia.ControladoresMotorEletrico;
using Solribex.Maquina.Embarcado.Componentes.Mensagens.ModuloFrequencia.ControladoresMotorEletrico.Dados;
using Solribex.Maquina.Mensagens.ModuloCapacidade.ConfiguracaoAplicativos.Dados;
using Solribex.Maquina.Mensagens.ModuloEmbarcado.Componentes.Dados;
using Solribex.Maquina.Apresentacao.ModeloApresentacaoAplicativos;
using Solribex.Presentation.View;

namespace Solribex.Maquina.Controladores.ModeloApresentacao.Aplicativos.Fertil
{
    public class ModeloApresentacaoConfiguracaoFertilEletricoTaxaFixa : ModeloApresentacaoConfiguracaoFertil
    {
        private ControladorMotorEletrico controladorMotorEletrico;
        private ControladorMotorEletrico controladorMotorEletricoEditavel;
        private DispositivoControlando<ParametroTipoAplicacaoFertil> dispositivoControlando;
        /// <summary>
        /// The same instance also goes to the base constructor. Keeping it in a typed property lets
        /// this class reach Controlador and Identidade of the fixed-rate electric model without a
        /// cast.
        /// </summary>
        public ModeloApresentacaoConfiguracaoFertilEletricoTaxaFixa(Bus bus, MessageDialog messageDialog, SynchronizationContext synchronizatonContext, NavigationController navigationController, ModeloAplicacaoControladorFertilMotorEletricoTaxaFixa fetilEletricoTaxaFixa)
            : base(bus, messageDialog, synchronizatonContext, navigationController, fetilEletricoTaxaFixa)
        {
            ModeloAplicacaoControladorFertilMotorEletricoTaxaFixa = fetilEletricoTaxaFixa;
        }

        public ModeloAplicacaoControladorFertilMotorEletricoTaxaFixa ModeloAplicacaoControladorFertilMotorEletricoTaxaFixa { get; }

        public ControladorMotorEletrico ControladorMotorEletrico
        {
            get => controladorMotorEletrico;
            set
            {
                // object.Equals handles null on either side and uses the type's own equality, so
                // assigning an equal controller raises no PropertyChanged.
                if (Equals(controladorMotorEletrico, value))
                {
                    return;
                }

                controladorMotorEletrico = value;
                OnPropertyChanged(nameof(ControladorMotorEletrico));
            }
        }

        public ControladorMotorEletrico ControladorMotorEletricoEditavel
        {
            get => controladorMotorEletricoEditavel;
            set
            {
                if (Equals(controladorMotorEletricoEditavel, value))
                {
                    return;
                }

                controladorMotorEletricoEditavel = value;
                OnPropertyChanged(nameof(ControladorMotorEletricoEditavel));
            }
        }

        public DispositivoControlando<ParametroTipoAplicacaoFertil> DispositivoControlando
        {
            get => dispositivoControlando;
            set
            {
                // Unlike the two controller setters, this compares with ==, which is reference
                // equality unless the type overloads the operator.
                if (dispositivoControlando == value) return;
                dispositivoControlando = value;
                OnPropertyChanged(nameof(DispositivoControlando));
            }
        }

        /// <summary>
        /// A new identity is built on every read, pairing the application identity with the fixed
        /// number 5; the three-product hydraulic screen passes 4 instead.
        /// </summary>
        protected override IdentidadeConfiguracaoAplicativo IdentidadeConfiguracaoAplicativo => new(this.IdentidadeAplicativo,
            5);

        protected override Task TaskAlterarEletronica()
        {
            if (ModeloAplicacaoControladorFertilMotorEletricoTaxaFixa.Controlador == null)
                return Task.CompletedTask;

            if (this.DispositivoControlando == null)
                return Task.CompletedTask;

            if (this.DispositivoControlando.Secoes[0].ComponenteTeorico0.IdentidadeComponente == null)
                return Task.CompletedTask;

            return Task.CompletedTask;
        }

        protected override async Task TaskObterEletronica()
        {
            // Without a controller on the application model there is nothing to query, so loading
            // stops before any bus message is sent.
            if (ModeloAplicacaoControladorFertilMotorEletricoTaxaFixa.Controlador == null)
                return;

            // Loads only when no device is held yet, or when the held one compares equal to a
            // freshly constructed instance. Otherwise the device and motor already loaded are kept
            // and no message goes out.
            if (this.DispositivoControlando == null || this.DispositivoControlando == new DispositivoControlando<ParametroTipoAplicacaoFertil>())
            {
                var obterFertil = await RepositorioDispositivoControlando.Obter<ParametroTipoAplicacaoFertil>(this.Bus,
                    ModeloAplicacaoControladorFertilMotorEletricoTaxaFixa.Identidade.IdentidadeDispositivo,
                    ModeloAplicacaoControladorFertilMotorEletricoTaxaFixa.Identidade).WithSync();

                // A failed lookup is dropped: the error output is discarded and all three
                // properties stay as they were.
                if (!obterFertil.TryGetValue(out DispositivoControlando<ParametroTipoAplicacaoFertil>? dispositivoControlandoFertil, out _))
                {
                    return;
                }

                // Assigned before the motor request so that the following reads of Secoes take the
                // first section of the device just loaded. This step assumes that device has at
                // least one section.
                DispositivoControlando = dispositivoControlandoFertil;

                // With no component identity in the first section there is no motor to ask for, so
                // only the device property is updated.
                if (this.DispositivoControlando.Secoes[0].ComponenteTeorico0.IdentidadeComponente != null)
                {
                    // Requests the motor controller for that component on the same device identity
                    // the device lookup used.
                    var obterMotor = await this.Bus.Send(new ObterControladorMotorEletrico(
                        ModeloAplicacaoControladorFertilMotorEletricoTaxaFixa.Identidade.IdentidadeDispositivo,
                        this.DispositivoControlando.Secoes[0].ComponenteTeorico0.IdentidadeComponente, false, false)).WithSync();
                    if (obterMotor.TryGetValue(out ControladorMotorEletrico? controladorMotorEletrico,
                            out _))
                    {
                        // Both the read-only and the editable motor properties receive the value
                        // from the reply, and each raises its own change notification. If this
                        // lookup fails, neither property changes, even though the device was
                        // already replaced.
                        this.ControladorMotorEletrico = ControladorMotorEletricoEditavel = controladorMotorEletrico;
                    }
                }

            }
        }
    }
}
