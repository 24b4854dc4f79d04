/*
 * Presentation model for picking fertilizer maps on the electric fixed-rate application, built on
 * the fixed-rate configuration model. OnRunStarting stores the run's device session.
 * InitializeSensorPosicao loads the stored device application and passes either it or that session
 * to the position-sensor selection service. InitializeControlador runs the inherited initialize
 * and change commands. FuncaoVoltar leaves the screen and stops device monitoring.
 */
using System.Threading.Tasks;
using System.Threading;
using Solribex.Framework.Aplicacao.Messaging;
using Solribex.Maquina.Controladores.ModeloAplicacao;
using Solribex.Maquina.Controladores.ModeloAplicacao.Fertil.ModeloAplicacaoControlador;
using Solribex.Presentation.View;
using Solribex.Maquina.Mensagens.ModuloOperacao.SessoesDoDispositivo.Dados;
using Solribex.Maquina.Embarcado.Componentes.Mensagens.ModuloBasico.SensoresPosicao.Dados;
using Solribex.Maquina.Cadastro.DominioCapacidade.Mensagens.ModuloBase.DispositivosAplicativo;
using Solribex.Maquina.Cadastro.DominioCapacidade.Mensagens.ModuloSpreader.Aplicativos;
using Solribex.Maquina.Cadastro.DominioCapacidade.Mensagens.ModuloSpreader.DispositivoAplicativos;
using Solribex.Maquina.Mensagens.ModuloCapacidade.DispositivosAplicativo;
using Solribex.Maquina.Apresentacao.ModeloApresentacaoAplicativos.InicializacaoDados;

namespace Solribex.Maquina.Controladores.ModeloApresentacao.Aplicativos.Fertil.ModuloEletricoTaxaFixaAplicativo;

public class ModeloApresentacaoSeletorFertilEletricoMapasTaxaFixa : ModeloApresentacaoConfiguracaoFertilEletricoTaxaFixa
{
    private readonly InicializacaoDados.SelecaoTipoSensorPosicao selecaoTipoSensorPosicao;
    /// <summary>
    /// Starts as an empty session and is replaced in OnRunStarting, so InitializeSensorPosicao only
    /// sees the run's session after the run has started.
    /// </summary>
    private SessaoDoDispositivo sessaoDoDispositivo;
    private bool _Mapa2DInitialized;
    private bool _Mapa3DInitialized;
    /// <summary>
    /// Default sensor type returned by TipoSensorPosicao and used in InitializeSensorPosicao when
    /// the stored antenna type is Nenhum.
    /// </summary>
    private TipoSensorPosicao tipoSensor = TipoSensorPosicao.IdentificadorPositivo;
    public ModeloApresentacaoSeletorFertilEletricoMapasTaxaFixa(
        Bus bus,
        MessageDialog messageDialog,
        SynchronizationContext synchronizatonContext,
        NavigationController navigationController,
        ModeloAplicacaoControladorFertilMotorEletricoTaxaFixa fetilEletricoTaxaFixa,
        InicializacaoDados.SelecaoTipoSensorPosicao selecaoTipoSensorPosicao) : base(bus, messageDialog, synchronizatonContext, navigationController, fetilEletricoTaxaFixa)
    {
        this.selecaoTipoSensorPosicao = selecaoTipoSensorPosicao;
        sessaoDoDispositivo = new SessaoDoDispositivo();
    }
    public TipoSensorPosicao TipoSensorPosicao
    {
        get => tipoSensor;
    }
    public bool Mapa2DInitialized
    {
        get => _Mapa2DInitialized;
        set
        {
            // Raises PropertyChanged only on an actual change, so assigning the same value twice
            // notifies bindings once.
            if (_Mapa2DInitialized != value)
            {
                _Mapa2DInitialized = value;
                OnPropertyChanged(nameof(Mapa2DInitialized));
            }
        }
    }
    public bool Mapa3DInitialized
    {
        get => _Mapa3DInitialized;
        set
        {
            if (_Mapa3DInitialized != value)
            {
                _Mapa3DInitialized = value;
                OnPropertyChanged(nameof(Mapa3DInitialized));
            }
        }
    }
    public async Task InitializeSensorPosicao()
    {
        var dispositivoAplicativo = (await TaskObterDispositivoAplicativo().WithSync());
        // The null-conditional covers both a missing device application and a missing antenna
        // type; either case selects using the session and the default type instead.
        if (dispositivoAplicativo?.Parametros.TipoAntena == null)
        {
            await selecaoTipoSensorPosicao.SelecionarTipoSensorPosicao(sessaoDoDispositivo, TipoSensorPosicao, true).WithSync();
        }
        else
        {
            // A stored antenna of Nenhum is replaced by tipoSensor; any other stored value is
            // passed through unchanged.
            await selecaoTipoSensorPosicao.SelecionarTipoSensorPosicao(dispositivoAplicativo, dispositivoAplicativo.Parametros.TipoAntena.Value == TipoSensorPosicao.Nenhum ? tipoSensor : dispositivoAplicativo.Parametros.TipoAntena.Value, true).WithSync();
        }
    }
    public void InitializeControlador(bool initialize = false, bool eletronic = false)
    {
        // initialize=true runs the commands unconditionally; otherwise both eletronic=true and a
        // configured sensor type are required, e.g. (false, true) with NaoConfigurado does
        // nothing.
        if ((TipoSensorPosicao != TipoSensorPosicao.NaoConfigurado && eletronic) || initialize)
        {
            // The initialize command runs before the change command.
            ComandoInicializar.Execute();
            ComandoAlterarComando.Execute();
        }
    }
    public async Task FuncaoVoltar()
    {
        // Monitoring is stopped only after the page pop completes.
        await NavigationController.PopAsync(this).WithSync();

        MonitorDispositivos.Parar();
    }
    protected override async Task OnRunFinishing()
    {
        await base.OnRunFinishing().WithSync();
    }
    protected override async Task OnRunStarting(SessaoDoDispositivo input)
    {
        // The session is stored before the base start logic runs.
        sessaoDoDispositivo = input;
        await base.OnRunStarting(input).WithSync();
    }
    private async Task<DispositivoAplicativo<ParametrosAplicativoSpreader>?> TaskObterDispositivoAplicativo()
    {
        // The same device identity is passed as both identity arguments.
        var consultaDispAplicativo = await RepositorioDispositivoAplicativoSpreader.ObterOuInicializar(Bus, ModeloAplicacaoControladorFertilMotorEletricoTaxaFixa.SessaoDoDispositivo.Identidade.IdentidadeDispositivo, ModeloAplicacaoControladorFertilMotorEletricoTaxaFixa.SessaoDoDispositivo.Identidade.IdentidadeDispositivo, default).NoSync();

        // On failure the warning is discarded and null is returned, which sends
        // InitializeSensorPosicao down the session path.
        if (consultaDispAplicativo.TryGetValue(out var dispositivoAplicativo, out AvisosDispositivoAplicativo aviso))
        {
            return (dispositivoAplicativo);
        }

        return null;
    }
}
