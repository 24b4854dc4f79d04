/*
 * Backs a map-based configuration screen for the hydraulic fertilizer spreader, adding
 * position-sensor selection and 2D/3D map readiness flags to the inherited configuration
 * presenter. When a run starts, the incoming device session is stored. InitializeSensorPosicao
 * then loads the spreader's application device record and hands either that record or the stored
 * session to the sensor selector. InitializeControlador fires the inherited initialize command,
 * but only once the 2D map flag is set. The map flags raise property-change notifications only
 * when their value actually changes.
 */
using Solribex.Framework.Aplicacao.Messaging;
using Solribex.Infraestrutura;
using Solribex.Maquina.Mensagens.ModuloOperacao.SessoesDoDispositivo.Dados;
using Solribex.Maquina.Cadastro.DominioCapacidade.Mensagens.ModuloSpreader.Aplicativos;
using Solribex.Mathematics;
using Solribex.Mathematics.Model;
using Solribex.Maquina.Controladores.ModeloApresentacao.Aplicativos;
using Solribex.Maquina.Controladores.ModeloAplicacao.Fertil.ModeloAplicacaoControlador;
using Solribex.Maquina.Controladores.Mensagens.ModuloBase.OperacaoMecanica.OperacoesTratorizada;
using Solribex.Maquina.Controladores.Mensagens.ModuloSpreader.Operacao;
using Solribex.Maquina.Controladores.Mensagens.Fertil;
using Solribex.Maquina.Controladores.ModeloApresentacao.Comandos;
using Solribex.Maquina.Controladores.ModeloApresentacao.Telas;
using Solribex.Maquina.Controladores.ModeloAplicacao.Fertil;
using Solribex.Maquina.Cadastro.DominioCapacidade.Mensagens.ModuloBase.OperacaoTaxa;
using Solribex.Maquina.Cadastro.DominioCapacidade.Mensagens.ModuloBase.Vazoes;
using Solribex.Maquina.Cadastro.DominioCapacidade.Mensagens.ModuloBase.Dispositivos;
using Solribex.Maquina.Cadastro.DominioCapacidade.Mensagens.ModuloBase.DispositivosAplicativo;
using Solribex.Maquina.Cadastro.DominioCapacidade.Mensagens.ModuloSpreader.DispositivoAplicativos;
using Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloBase.OperacaoMecanica;
using Solribex.Maquina.Cadastro.DominioOperacao.Mensagens.ModuloSpreader.SetStation;
using Solribex.Maquina.Cadastro.DominioOperacao.Mensagens.ModuloSpreader.Geometria;
using Solribex.Maquina.Cadastro.DominioOperacao.Mensagens.ModuloSpreader.Areas;
using Solribex.Maquina.Cadastro.DominioOperacao.Mensagens.ModuloSpreader.Produto;
using Solribex.Maquina.Cadastro.DominioOperacao.Mensagens.ModuloSpreader.Cobertura;
using Solribex.Maquina.Cadastro.DominioOperacao.Mensagens.ModuloSpreader.Polyline;
using Solribex.Maquina.Embarcado.Componentes.Mensagens.ModuloTaxa.TaxaControle;
using Solribex.Maquina.Embarcado.Microcontroladores.Mensagens.ModuloDispositivos.Canais.Aplicacao.Hidraulica;
using Solribex.Maquina.Cadastro.DominioOperacao.Mensagens.ModuloSpreader.OperacaoSetPoint;
using Solribex.Dominio.Mensagens.ModuloComum.EquipamentosRemoto.Dados;
using Solribex.Mathematics.Helpers;
using static Solribex.Maquina.Mensagens.ModuloCapacidade.Dispositivos.Dados.RedeDispositivo;
using Solribex.Maquina.Controladores.Mensagens.ModuloSpreader.Mapas;
using Solribex.Maquina.Embarcado.Componentes.Mensagens.ModuloSpreader.Hidraulica;
using Solribex.Maquina.Controladores.Mensagens.ModuloGrade.Grade;
using Solribex.Maquina.Embarcado.Componentes.Mensagens.ModuloSensoresPosicao.SensoresPosicao;
using Solribex.Presentation.View;
using Solribex.Maquina.Mensagens.ModuloCapacidade.Dispositivos.Dados;
using Solribex.Maquina.Mensagens.ModuloOperacao.SessoesDoDispositivo;
using Solribex.Maquina.Controladores.Mensagens.DispositivosTrabalhandoPorAplicacao;
using Solribex.Presentation.View.UseCase;
using Solribex.Maquina.Controladores.ModeloApresentacao.Aplicativos.Fertil.InicializacaoDados;
using Solribex.Maquina.Embarcado.Componentes.Mensagens.ModuloBasico.SensoresPosicao.Dados;
using Solribex.Maquina.Embarcado.Componentes.Mensagens.ModuloTaxa.Producoes.SensoresProducao;

namespace Solribex.Maquina.Controladores.ModeloApresentacao.Aplicativos.Fertil.ModuloHidraulicoAplicativo
{
    public class ModeloApresentacaoSeletorFertilHidraulicoMapas : ModeloApresentacaoConfiguracaoFertilHidraulico
    {
        private readonly SelecaoTipoSensorPosicao selecaoTipoSensorPosicao;
        /// <summary>
        /// Starts as an empty session so InitializeSensorPosicao has a non-null fallback even
        /// before OnRunStarting replaces it with the run's input.
        /// </summary>
        private SessaoDoDispositivo sessaoDoDispositivo;

        public ModeloApresentacaoSeletorFertilHidraulicoMapas(Bus bus, MessageDialog messageDialog, System.Threading.SynchronizationContext synchronizatonContext, NavigationController navigationController,
            MonitorDispositivos monitorDispositivos, Factory<PresenterBase<ModeloApresentacaoOperacaoFertilHidraulico, Void, Void>> fabricaApresentacaoOperacaoFertilHidraulico,
            Factory<PresenterBase<Configuracao.ModeloApresentacaoTelaSelecaoInstalacaoOperacaoCalibracaoFertil, Void, Void>> fabricaModeloApresentacaoTesteCalibracaoHidraulico,
            Solribex.Maquina.Controladores.ModeloAplicacao.Fertil.ModeloAplicacaoControlador.ModeloAplicacaoControladorFertilMotorHidraulico fetilHidraulico, SelecaoTipoSensorPosicao selecaoTipoSensorPosicao)
            : base(bus, messageDialog, synchronizatonContext, navigationController, monitorDispositivos, fabricaApresentacaoOperacaoFertilHidraulico, fabricaModeloApresentacaoTesteCalibracaoHidraulico, fetilHidraulico, selecaoTipoSensorPosicao)
        {
            this.selecaoTipoSensorPosicao = selecaoTipoSensorPosicao;
            this.sessaoDoDispositivo = new SessaoDoDispositivo();
        }

        /// <summary>
        /// Only assigned here and private, so within this class TipoSensorPosicao always reads
        /// SistemasGnss.
        /// </summary>
        private TipoSensorPosicao tipoSensor = TipoSensorPosicao.SistemasGnss;

        public TipoSensorPosicao TipoSensorPosicao { get { return tipoSensor; } }

        private bool mapa2DInitialized;
        public bool Mapa2DInitialized
        {
            get { return mapa2DInitialized; }
            set
            {
                // The equal-value guard means repeated assignments of the same value raise no
                // notification.
                if (mapa2DInitialized == value)
                    return;

                mapa2DInitialized = value;
                OnPropertyChanged(nameof(Mapa2DInitialized));
            }
        }

        private bool mapa3DInitialized;
        public bool Mapa3DInitialized
        {
            get { return mapa3DInitialized; }
            set
            {
                // Same guard as the 2D flag: setting an unchanged value does nothing.
                if (mapa3DInitialized == value)
                    return;

                mapa3DInitialized = value;
                OnPropertyChanged(nameof(Mapa3DInitialized));
            }
        }

        /// <summary>
        /// Loads the application device through TaskObterDispositivoAplicativo and chooses which
        /// object and sensor type to pass to the selector; the final true argument is passed in
        /// both branches.
        /// </summary>
        public async System.Threading.Tasks.Task InitializeSensorPosicao()
        {
            var dispositivoAplicativo = await TaskObterDispositivoAplicativo().WithSync();

            // The null-conditional sends a missing record and a record with no antenna type down
            // the same branch. In that case selection uses the stored session together with the
            // current sensor type.
            if (dispositivoAplicativo?.Parametros.TipoAntena == null)
                await selecaoTipoSensorPosicao.SelecionarTipoSensorPosicao(this.sessaoDoDispositivo, TipoSensorPosicao, true).WithSync();
            else
                await selecaoTipoSensorPosicao.SelecionarTipoSensorPosicao(dispositivoAplicativo, dispositivoAplicativo.Parametros.TipoAntena == TipoSensorPosicao.SistemasGps ? tipoSensor : dispositivoAplicativo.Parametros.TipoAntena.Value, true).WithSync();
        }

        public void InitializeControlador(bool initialize = false)
        {
            // Nothing runs until the 2D map flag is set, even when initialize is true.
            if (!Mapa2DInitialized)
                return;

            // Because tipoSensor stays SistemasGnss, the first test is false here. The command
            // therefore runs only when the caller passes initialize as true.
            if (this.TipoSensorPosicao != TipoSensorPosicao.SistemasGnss || initialize)
                ComandoInicializar.Execute(null);
        }

        protected override async System.Threading.Tasks.Task OnRunFinishing()
        {
            await base.OnRunFinishing().WithSync();
        }

        protected override async System.Threading.Tasks.Task OnRunStarting(SessaoDoDispositivo input)
        {
            // Stored before the base call so that the run's session, not the empty placeholder, is
            // what later sensor selection falls back to.
            this.sessaoDoDispositivo = input;

            await base.OnRunStarting(input).WithSync();
        }

        /// <summary>
        /// Sends a ConectarRedeEletronica request over the bus for the device of the inherited
        /// SessaoDoDispositivo property (not the field), as a ControladorPecas network on the fixed
        /// port and rate below. It gets back a session status.
        /// </summary>
        async System.Threading.Tasks.Task AbrirPorta()
        {
            string porta = "COM4";
            // 115200 is a standard serial baud rate.
            uint baldrete = 115200;

            AvisosSessaoDoDispositivo resultConexao =
                await Bus.Send(new ConectarRedeEletronica(
                    this.SessaoDoDispositivo.Identidade.IdentidadeDispositivo,
                    new RedeDispositivo(Tipo.ControladorPecas),
                    porta,
                    baldrete,
                    true)).WithSync();

            if (resultConexao != AvisosSessaoDoDispositivo.Sucesso)
            {
            }
        }

        /// <summary>
        /// Queries the repository's ObterOuInicializar with the controller model's device identity
        /// passed as both identity arguments.
        /// </summary>
        async System.Threading.Tasks.Task<DispositivoAplicativo<ParametrosAplicativoSpreader>> TaskObterDispositivoAplicativo()
        {
            var consultaDispAplicativo = await RepositorioDispositivoAplicativoSpreader.ObterOuInicializar(this.Bus,
                ModeloAplicacaoControladorFertilMotorHidraulico.SessaoDoDispositivo.Identidade.IdentidadeDispositivo,
                ModeloAplicacaoControladorFertilMotorHidraulico.SessaoDoDispositivo.Identidade.IdentidadeDispositivo).NoSync();

            // On success the device is returned; otherwise the warnings are dropped and callers
            // only see null, which InitializeSensorPosicao treats like a record without an antenna
            // type.
            if (consultaDispAplicativo.TryGetValue(out DispositivoAplicativo<ParametrosAplicativoSpreader>? dispositivoAplicativo, out var avisos))
            {
                return dispositivoAplicativo;
            }
            return null;
        }
    }
}
