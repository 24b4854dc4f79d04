/*
 * Presentation model that, around a device run, switches the position sensor on and later off and
 * starts the electric fertilizer controller. OnRunStarting stores the incoming session, asks
 * selecaoTipoSensorPosicao to enable a sensor type, then runs the initialize and change commands.
 * OnRunFinishing lets the base teardown finish and then asks for the same sensor type to be
 * disabled. The sensor type comes from the spreader device record when one is found, otherwise
 * from tipoSensor, and sensorPosicaoInicializado pairs each enable with at most one disable.
 */
using System.Threading.Tasks;

using Solribex.Framework.Aplicacao.Messaging;
using Solribex.Maquina.Cadastro.DominioCapacidade.Mensagens.ModuloBase.DispositivosAplicativo;
using Solribex.Maquina.Cadastro.DominioCapacidade.Mensagens.ModuloSpreader.Aplicativos;
using Solribex.Maquina.Cadastro.DominioCapacidade.Mensagens.ModuloSpreader.DispositivoAplicativos;
using Solribex.Maquina.Controladores.Mensagens.DispositivosTrabalhandoPorAplicacao;
using Solribex.Maquina.Controladores.ModeloAplicacao.Fertil.ModeloAplicacaoControlador;
using Solribex.Maquina.Controladores.ModeloApresentacao.Aplicativos.Fertil.InicializacaoDados;
using Solribex.Maquina.Embarcado.Componentes.Mensagens.ModuloBasico.SensoresPosicao.Dados;
using Solribex.Maquina.Mensagens.ModuloOperacao.SessoesDoDispositivo.Dados;
using Solribex.Presentation.View;

namespace Solribex.Maquina.Controladores.ModeloApresentacao.Aplicativos.Fertil.ModuloEletricoAplicativo;

public class ModeloApresentacaoSeletorFertilEletricoMapas : ModeloApresentacaoConfiguracaoFertilEletrico
{
    private readonly SelecaoTipoSensorPosicao selecaoTipoSensorPosicao;
    private SessaoDoDispositivo sessaoDoDispositivo;
    /// <summary>
    /// Fallback sensor type: it starts as Gps and nothing in this class reassigns it, so
    /// TipoSensorPosicao reports Gps.
    /// </summary>
    private TipoSensorPosicao tipoSensor = TipoSensorPosicao.Gps;
    /// <summary>
    /// Set only after an enable call completes and cleared after a disable completes, so enables
    /// are not repeated and a disable needs a prior enable.
    /// </summary>
    private bool sensorPosicaoInicializado;

    public ModeloApresentacaoSeletorFertilEletricoMapas(Bus bus, MessageDialog messageDialog, System.Threading.SynchronizationContext synchronizatonContext
        , NavigationController navigationController, MonitorDispositivos monitorDispositivos, ModeloAplicacaoControladorFertilMotorEletrico fetilEletrico, SelecaoTipoSensorPosicao selecaoTipoSensorPosicao)
        : base(bus, messageDialog, synchronizatonContext, navigationController, monitorDispositivos, fetilEletrico)
    {
        this.selecaoTipoSensorPosicao = selecaoTipoSensorPosicao;
        // Holds an empty session until OnRunStarting replaces it with the run's input.
        sessaoDoDispositivo = new SessaoDoDispositivo();
    }

    public TipoSensorPosicao TipoSensorPosicao { get => tipoSensor; }

    private bool mapa2DInitialized;

    public bool Mapa2DInitialized
    {
        get => mapa2DInitialized;
        set
        {
            // Notifies only on an actual change; the same holds for Mapa3DInitialized.
            if (mapa2DInitialized == value) return;
            mapa2DInitialized = value;
            OnPropertyChanged();
        }
    }

    private bool mapa3DInitialized;

    public bool Mapa3DInitialized
    {
        get => mapa3DInitialized;
        set
        {
            if (mapa3DInitialized == value) return;
            mapa3DInitialized = value;
            OnPropertyChanged();
        }
    }

    public void InitializeControlador(bool initialize = false, bool eletronic = false)
    {
        // Operator precedence reads this as (not AntenaCab && eletronic) || initialize:
        // initialize=true always runs both commands, otherwise they run only for an electronic
        // request when the sensor is not the cab antenna.
        if ((TipoSensorPosicao != TipoSensorPosicao.AntenaCab) && eletronic || initialize)
        {
            ComandoInicializar.Execute();

            ComandoAlterarComando.Execute();
        }
    }

    protected override async Task OnRunFinishing()
    {
        // The base teardown finishes before the sensor is disabled.
        await base.OnRunFinishing().WithSync();

        FinalizeSensorPosicao();

    }

    protected override Task OnRunStarting(SessaoDoDispositivo input)
    {
        base.OnRunStarting(input).WithSync();

        sessaoDoDispositivo = input;

        // Not awaited, so the controller commands below may run before the sensor selection has
        // completed.
        InitializeSensorPosicao();

        InitializeControlador(true);

        return Task.CompletedTask;
    }

    private async void InitializeSensorPosicao()
    {
        if (sessaoDoDispositivo is null || sensorPosicaoInicializado) return;

        var disp = await TaskObterDispositivoAplicativo().WithSync();

        // Without a device record the selection uses the device identity and the fallback type.
        // With one, TipoAntena wins unless it is SemSensor (use tipoSensor) or null (use
        // TipoSensorPosicao, which is also tipoSensor); for example SemSensor selects Gps. This
        // passes true where FinalizeSensorPosicao passes false.
        if (disp is null)
            await selecaoTipoSensorPosicao.SelecionarTipoSensorPosicao(sessaoDoDispositivo.Identidade.IdentidadeDispositivo, TipoSensorPosicao, true).WithSync();
        else
            await selecaoTipoSensorPosicao.SelecionarTipoSensorPosicao(disp
                , disp.Parametros.TipoAntena == TipoSensorPosicao.SemSensor ? tipoSensor : disp.Parametros.TipoAntena ?? TipoSensorPosicao, true).WithSync();

        sensorPosicaoInicializado = true;
    }

    private async void FinalizeSensorPosicao()
    {
        // Mirrors InitializeSensorPosicao with false and is skipped when no enable has completed.
        if (sessaoDoDispositivo is null || !sensorPosicaoInicializado) return;

        var disp = await TaskObterDispositivoAplicativo().WithSync();

        if (disp is null)
            await selecaoTipoSensorPosicao.SelecionarTipoSensorPosicao(sessaoDoDispositivo.Identidade.IdentidadeDispositivo, TipoSensorPosicao, false).WithSync();
        else
            await selecaoTipoSensorPosicao.SelecionarTipoSensorPosicao(disp
                , disp.Parametros.TipoAntena == TipoSensorPosicao.SemSensor ? tipoSensor : disp.Parametros.TipoAntena ?? TipoSensorPosicao, false).WithSync();

        sensorPosicaoInicializado = false;
    }

    /// <summary>
    /// Looks the record up by the controller's session device identity, passed as both key
    /// arguments, not by the stored sessaoDoDispositivo; returns null when TryGetValue fails.
    /// </summary>
    private async Task<DispositivoAplicativo<ParametrosAplicativoSpreader>> TaskObterDispositivoAplicativo()
    {
        var consultaDispAplicativo = await RepositorioDispositivoAplicativoSpreader.ObterOuInicializar(Bus,
            ModeloAplicacaoControladorFertilMotorEletrico.SessaoDoDispositivo.Identidade.IdentidadeDispositivo,
            ModeloAplicacaoControladorFertilMotorEletrico.SessaoDoDispositivo.Identidade.IdentidadeDispositivo).NoSync();

        if (consultaDispAplicativo.TryGetValue(out var dispositivoAplicativo, out var _))
        {
            return dispositivoAplicativo;
        }

        return null;
    }
}
