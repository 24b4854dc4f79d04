/*
 * Drives a dosing motor through bus messages. Inicializar loads or creates the device's
 * controlling parameters and builds a work session with one entry per section. It then asks the
 * bus to start controller work, and only after that sets Controlador and starts a 500 ms polling
 * loop. Each poll reads motor section 0, deducts the product used from the tank indicator, adds
 * elapsed time and may record a low-tank alarm. Several commands, the StatusSimulado setter and
 * the simulated-speed event call AtualizarMotor, which turns dose, speed and active width into a
 * motor rpm. Finalizar clears Controlador, which ends the loop, then saves the session indicators.
 */
using System.Collections.ObjectModel;
using System.Windows.Input;
using Solribex.Framework.Aplicacao.Messaging;
using Solribex.Mathematics.Model.Dimensions.Length;
using Solribex.Mathematics.Model.Dimensions.Time;
using Solribex.Mathematics.Model.TimeDate;
using Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloBase.DispositivosControlando;
using Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloBase.TiposAplicacao;
using Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloBase.TrabalhosPorAplicacao;
using Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloFertil.Alarmes;
using Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloFertil.DispositivosControlando;
using Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloFertil.Indicadores;
using Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloFertil.Sensores;
using Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloFertil.TiposAplicacao;
using Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloFertil.TiposControlador;
using Solribex.Maquina.Controladores.Mensagens.Controladores;
using Solribex.Maquina.Controladores.Mensagens.Fertil;
using Solribex.Maquina.Controladores.ModeloAplicacao.Fertil.Utils;
using Solribex.Maquina.Embarcado.Componentes.Mensagens;
using Solribex.Maquina.Mensagens.ModuloCapacidade.TrabalhosPorAplicacao.Dados;
using Solribex.Maquina.Mensagens.ModuloControlador.Alarmes.Dados;
using Solribex.Maquina.Mensagens.ModuloControlador.DispositivosControlando;
using Solribex.Maquina.Mensagens.ModuloControlador.DispositivosControlando.Dados;
using Solribex.Maquina.Mensagens.ModuloControlador.TiposControlador.Dados;
using Solribex.Maquina.Mensagens.ModuloOperacao.ApontamentosAlarme.Dados;
using Solribex.Maquina.Mensagens.ModuloOperacao.ApontamentosAlarmeResumido.Dados;
using Solribex.Maquina.Mensagens.ModuloOperacao.ApontamentosAlarme;
using Solribex.Maquina.Mensagens.ModuloOperacao.ApontamentosAlarmeResumido;
using Solribex.Maquina.Mensagens.ModuloOperacao.SessoesDeTrabalho;
using Solribex.Maquina.Mensagens.ModuloOperacao.SessoesDeTrabalho.Dados;
using Solribex.Presentation.View;

namespace Solribex.Maquina.Controladores.ModeloAplicacao.Fertil.ModeloAplicacaoControlador;

/// <summary>
/// Mutable on/off flag, false for each new controller. While it is false, AtualizarMotor sends 0
/// rpm and LerEletronica counts time as idle.
/// </summary>
public sealed class StatusControladorFertil
{
    public bool Status { get; set; }
}

/// <summary>
/// Session built by Inicializar: an identity stamped with ticks, the work per application that
/// sessions and alarms are recorded under, and one section per controlling-device section, in the
/// same order as SecoesLigadas.
/// </summary>
public sealed class SessaoDeTrabalhoFertil(IdentidadeSessaoDeTrabalho identidade, IdentidadeTrabalhoPorAplicacao identidadeTrabalhoPorAplicacaoApontado,
    List<SessaoDeTrabalhoSecao> secoes)
{
    public IdentidadeSessaoDeTrabalho Identidade => identidade;
    public IdentidadeTrabalhoPorAplicacao IdentidadeTrabalhoPorAplicacaoApontado => identidadeTrabalhoPorAplicacaoApontado;
    public List<SessaoDeTrabalhoSecao> Secoes => secoes;
}

public sealed class ConfiguracaoControladorFertil(SessaoDeTrabalhoFertil sessaoDeTrabalho)
{
    public SessaoDeTrabalhoFertil SessaoDeTrabalho => sessaoDeTrabalho;
}

/// <summary>
/// Pairs the controller identity with its session. The polling code compares instances to tell a
/// running controller from one that has been replaced.
/// </summary>
public sealed class ControladorFertil(IdentidadeDispositivoControlando identidade, ConfiguracaoControladorFertil configuracaoControlador)
{
    public IdentidadeDispositivoControlando Identidade => identidade;
    public ConfiguracaoControladorFertil ConfiguracaoControlador => configuracaoControlador;
    public StatusControladorFertil StatusControlador { get; } = new();
}

public abstract class ModeloAplicacaoControladorFertil : Controladores.ModeloAplicacao.ModeloAplicacaoControlador
{
    private readonly Bus bus;
    private readonly ServicoComandoFertil servicoComandoFertil;
    /// <summary>
    /// Last cumulative turn count read from motor section 0. LerEletronica subtracts it to get the
    /// turns since the previous poll, and Inicializar resets it to 0.
    /// </summary>
    private float voltasMedidas;

    protected ModeloAplicacaoControladorFertil(Bus bus, ServicoComandoFertil servicoComandoFertil, IdentidadeTipoControladorFertil tipo)
    {
        this.bus = bus;
        this.servicoComandoFertil = servicoComandoFertil;
        // Combines the Fertil application type with the subclass's enum value as an int;
        // Inicializar and AlterarParametros cast Valor back to IdentidadeTipoControladorFertil.
        IdentidadeTipoControlador = new IdentidadeTipoControlador(FabricaIdentidadeTipoAplicacao.Fertil, (int)tipo);
        ComandoInicializar = new SynchronizedCommand(Inicializar);
        ComandoFinalizar = new SynchronizedCommand(Finalizar);
        // Changing the command only recomputes and resends the motor rpm.
        ComandoAlterarComando = new SynchronizedCommand(AtualizarMotor);
        ComandoAlterarStatus = new SynchronizedCommand(AlterarStatus);
        ComandoAlterarStatusSecao = new SynchronizedCommand(AlterarStatusSecao);
        ComandoAlteraParametroFertil = new SynchronizedCommand(AlterarParametros);
        ComandoAlterarCapacidadeDoTanque = new SynchronizedCommand(AlterarCapacidadeDoTanque);
        ComandoTesteVolume = new SynchronizedCommand(TesteVolume);
        // A change of simulated speed resends the rpm; with no Controlador, AtualizarMotor returns
        // without sending anything.
        servicoComandoFertil.VelocidadeSimuladaAlterada += async (_, _) => await AtualizarMotor();
        servicoComandoFertil.TanqueAbastecido += (_, comando) =>
        {
            if (comando.Identidade != Identidade)
                return;
            // Only a product 1 refill rearms the low-level alarm, because VerificarNivelDoTanque
            // watches QuantidadeProduto1 alone. Any product other than UM or DOIS is stored as
            // product 3.
            if (comando.Produto == EnumProduto.PRODUTO_UM)
            {
                Indicadores.QuantidadeProduto1 = comando.Quantidade;
                alarmeNivelAtivo = false;
            }
            else if (comando.Produto == EnumProduto.PRODUTO_DOIS)
                Indicadores.QuantidadeProduto2 = comando.Quantidade;
            else
                Indicadores.QuantidadeProduto3 = comando.Quantidade;
            OnPropertyChanged(nameof(Indicadores));
        };
        // A change to this controller's stored parameters replaces both Parametros and
        // ParametrosEditavel, discarding unsaved edits; other kinds of DispositivoControlando are
        // ignored.
        bus.RegisterEventHandler<DispositivoControlandoAlterado>((evento, _) =>
        {
            if (evento.Identidade == Identidade && evento.DispositivoControlando is DispositivoControlando<ParametroTipoAplicacaoFertil> dispositivoControlando)
                SeguirParametros(dispositivoControlando.Parametros);
            return Task.CompletedTask;
        });
    }

    public IdentidadeTipoControlador IdentidadeTipoControlador { get; }

    /// <summary>
    /// Rebuilt on every read from the current SessaoDoDispositivo and the fixed type.
    /// </summary>
    public IdentidadeDispositivoControlando Identidade => new(SessaoDoDispositivo.Identidade.IdentidadeDispositivo, IdentidadeTipoControlador);

    /// <summary>
    /// Set only after the bus accepts IniciarTrabalhoControlador, and cleared first in Finalizar.
    /// Once it stops referencing its instance, the polling loop exits at its next check.
    /// </summary>
    public ControladorFertil? Controlador { get => field; private set { field = value; OnPropertyChanged(nameof(Controlador)); } }

    /// <summary>
    /// Applied parameters read by RpmParaDose, LerEletronica and the tank check; only
    /// SeguirParametros assigns them.
    /// </summary>
    public ParametroTipoAplicacaoFertil Parametros { get => field; private set { field = value; OnPropertyChanged(nameof(Parametros)); } } = new();

    /// <summary>
    /// Copy for the user to edit. AlterarParametros stores a clone of it, so later edits don't
    /// change what was saved.
    /// </summary>
    public ParametroTipoAplicacaoFertil ParametrosEditavel { get => field; set { field = value; OnPropertyChanged(nameof(ParametrosEditavel)); } } = new();

    /// <summary>
    /// Cloning twice keeps the applied copy and the editable copy independent of each other and of
    /// the source.
    /// </summary>
    private void SeguirParametros(ParametroTipoAplicacaoFertil parametros)
    {
        Parametros = parametros.Clone();
        ParametrosEditavel = parametros.Clone();
    }

    public SensoresFertil Sensores { get; } = new();

    public IndicadoresFertil Indicadores { get; } = new();

    public ObservableCollection<BibliotecaAlarme> ListBibliotecaAlarme { get; } = [];

    public ObservableCollection<ApontamentoAlarme> ListaApontamentoAlarmes { get; } = [];

    public ObservableCollection<ApontamentoAlarmeResumido> ListaApontamentoAlarmesResumido { get; } = [];

    /// <summary>
    /// Each change resends the rpm without awaiting it; with simulation off, speed is 0, so the
    /// motor gets 0 rpm.
    /// </summary>
    public bool StatusSimulado { get => field; set { field = value; OnPropertyChanged(nameof(StatusSimulado)); _ = AtualizarMotor(); } }

    /// <summary>
    /// While any of the three test flags is true, AtualizarMotor sends nothing.
    /// </summary>
    public bool TesteEmDesenvolvimentoCalibra { get => field; set { field = value; OnPropertyChanged(nameof(TesteEmDesenvolvimentoCalibra)); } }

    public bool TesteEmDesenvolvimentoVolume { get => field; set { field = value; OnPropertyChanged(nameof(TesteEmDesenvolvimentoVolume)); } }

    public bool TesteEmDesenvolvimentoRpm { get => field; set { field = value; OnPropertyChanged(nameof(TesteEmDesenvolvimentoRpm)); } }

    /// <summary>
    /// Typed as object by the base class, and cast to ComandoFertil here and in the hydraulic
    /// navigation; its DoseProduto1 is the dose used outside simulation.
    /// </summary>
    public override object ComandoAtual { get; } = new ComandoFertil();

    public ComandoFertilCapacidadeDoTanque ComandoFertilCapacidadeDoTanque { get; } = new();

    public ComandoFertilVolume ComandoFertilVolume { get; } = new();

    public override ICommand ComandoInicializar { get; }
    public ICommand ComandoFinalizar { get; }
    public override ICommand ComandoAlterarComando { get; }
    public override ICommand ComandoAlterarStatus { get; }
    public ICommand ComandoAlterarStatusSecao { get; }
    public ICommand ComandoAlteraParametroFertil { get; }
    public ICommand ComandoAlterarCapacidadeDoTanque { get; }
    public ICommand ComandoTesteVolume { get; }

    /// <summary>
    /// Each early return leaves Controlador unchanged and starts no loop: when no work is selected,
    /// no controlling device is obtained, no work per application exists, or the bus refuses the
    /// start. A 3 m length is passed, as in AlterarParametros.
    /// </summary>
    private async Task Inicializar()
    {
        var dispositivo = SessaoDoDispositivo.Identidade.IdentidadeDispositivo;
        var trabalho = SessaoDoDispositivo.Comando.IdentidadeTrabalho;
        if (trabalho is null)
            return;
        var consulta = await RepositorioDispositivoControlandoFertil.ObterOuInicializar(bus, dispositivo, dispositivo,
            (IdentidadeTipoControladorFertil)IdentidadeTipoControlador.Valor, new Metre(3)).WithSync();
        if (!consulta.TryGetValue(out var dispositivoControlando, out _))
            return;
        SeguirParametros(dispositivoControlando.Parametros);
        ((ComandoFertil)ComandoAtual).DoseProduto1 = Parametros.Dose1 ?? 0;
        var identidadeTrabalhoPorAplicacao = new IdentidadeTrabalhoPorAplicacao(trabalho, FabricaIdentidadeTipoAplicacao.Fertil);
        var trabalhoPorAplicacao = await RepositorioTrabalhoPorAplicacao.ObterOuInicializar<MetasSensorFertil, MetasAlarmeFertil, MetasIndicadorFertil>(bus,
            dispositivo, identidadeTrabalhoPorAplicacao).WithSync();
        if (!trabalhoPorAplicacao.HasValue)
            return;
        // Each section keeps its width for RpmParaDose.
        var sessaoDeTrabalho = new SessaoDeTrabalhoFertil(new IdentidadeSessaoDeTrabalho(new IdentidadeDispositivoAplicando(dispositivo), DateTime.Now.Ticks),
            identidadeTrabalhoPorAplicacao,
            [.. dispositivoControlando.Secoes.Select(secao => new SessaoDeTrabalhoSecao(secao.Largura))]);
        var controlador = new ControladorFertil(Identidade, new ConfiguracaoControladorFertil(sessaoDeTrabalho));
        // All sections start switched on, one flag per section. This runs before the start
        // request, so the flags are replaced even if the bus refuses.
        SecoesLigadas = [.. sessaoDeTrabalho.Secoes.Select(_ => true)];
        if (await bus.Send(new IniciarTrabalhoControlador(dispositivo, controlador.Identidade, identidadeTrabalhoPorAplicacao)).WithSync() != AvisosControlador.Sucesso)
            return;
        Controlador = controlador;
        // The turn baseline and both time counters restart for the new session; QuantidadeProduto1
        // and the alarm latch carry over.
        voltasMedidas = 0;
        Indicadores.TempoProdutivo = Indicadores.TempoImprodutivo = Second.Zero;
        // Not awaited: the loop runs on its own until Controlador changes.
        _ = AcompanharEletronica(controlador);
    }

    /// <summary>
    /// Polls every 500 ms while this instance is still Controlador; LerEletronica adds 0.5 s per
    /// poll to match this delay.
    /// </summary>
    private async Task AcompanharEletronica(ControladorFertil controlador)
    {
        while (Controlador == controlador)
        {
            await Task.Delay(500).WithSync();
            await LerEletronica(controlador).WithSync();
        }
    }

    /// <summary>
    /// Clearing Controlador before any await ends the loop and makes AtualizarMotor, AlterarStatus
    /// and AlterarStatusSecao return early. The indicators are recorded before controller work is
    /// ended.
    /// </summary>
    private async Task Finalizar()
    {
        if (Controlador is not { } controlador)
            return;
        Controlador = null;
        var sessaoDeTrabalho = controlador.ConfiguracaoControlador.SessaoDeTrabalho;
        await bus.Send(new CadastrarSessaoDeTrabalho(SessaoDoDispositivo.Identidade.IdentidadeDispositivo, sessaoDeTrabalho.IdentidadeTrabalhoPorAplicacaoApontado,
            new SessaoDeTrabalho(sessaoDeTrabalho.Identidade, new ColecaoValorIndicador(Indicadores.ParaLista())))).WithSync();
        await bus.Send(new FinalizarTrabalhoControlador(SessaoDoDispositivo.Identidade.IdentidadeDispositivo, controlador.Identidade)).WithSync();
    }

    private async Task AlterarStatus(object? parametro)
    {
        if (Controlador is null)
            return;
        // A bool argument sets the status; null or any other value toggles it, which is what the
        // hydraulic navigation's Execute(null) relies on.
        Controlador.StatusControlador.Status = parametro is bool status ? status : !Controlador.StatusControlador.Status;
        // The status object is changed in place, so the notification has to be raised here.
        OnPropertyChanged(nameof(Controlador));
        await AtualizarMotor();
    }

    private async Task AlterarStatusSecao(object? parametro)
    {
        if (Controlador is null)
            return;
        // A bool switches every section on or off; an int toggles that one section and is ignored
        // when out of range; any other value only resends the rpm.
        if (parametro is bool ligadas)
            SecoesLigadas = [.. SecoesLigadas.Select(_ => ligadas)];
        else if (parametro is int indice && indice >= 0 && indice < SecoesLigadas.Count)
            SecoesLigadas[indice] = !SecoesLigadas[indice];
        await AtualizarMotor();
    }

    public List<bool> SecoesLigadas { get; private set; } = [];

    /// <summary>
    /// Reloads the stored controlling device, replaces its parameters with a clone of the edit
    /// copy, and saves it. Parametros is not assigned here, so AtualizarMotor computes from
    /// Parametros as last set by SeguirParametros.
    /// </summary>
    private async Task AlterarParametros()
    {
        var dispositivo = SessaoDoDispositivo.Identidade.IdentidadeDispositivo;
        var consulta = await RepositorioDispositivoControlandoFertil.ObterOuInicializar(bus, dispositivo, dispositivo,
            (IdentidadeTipoControladorFertil)IdentidadeTipoControlador.Valor, new Metre(3)).WithSync();
        if (!consulta.TryGetValue(out var dispositivoControlando, out _))
            return;
        dispositivoControlando.Parametros = ParametrosEditavel.Clone();
        await RepositorioDispositivoControlandoFertil.Alterar(bus, dispositivo, dispositivoControlando).WithSync();
        await AtualizarMotor();
    }

    /// <summary>
    /// Sets the product 1 quantity from the tank form and rearms the low-level alarm; products 2
    /// and 3 are left untouched.
    /// </summary>
    private void AlterarCapacidadeDoTanque()
    {
        Indicadores.QuantidadeProduto1 = ComandoFertilCapacidadeDoTanque.QuantidadeProduto;
        alarmeNivelAtivo = false;
        OnPropertyChanged(nameof(Indicadores));
    }

    /// <summary>
    /// A new message carries the form values, the controller identity (null when none is running)
    /// and product 1's calibration.
    /// </summary>
    private async Task TesteVolume()
    {
        ComandoFertilVolume.CalibracaoProduto = Parametros.CalibracaoProdutoUm;
        await bus.Send(new ComandoFertilVolume(SessaoDoDispositivo.Identidade.IdentidadeDispositivo, Controlador?.Identidade,
            ComandoFertilVolume.Secao, ComandoFertilVolume.Peso, ComandoFertilVolume.RpmTeste, ComandoFertilVolume.EnumProduto)
        {
            CalibracaoProduto = Parametros.CalibracaoProdutoUm
        }).WithSync();
    }

    /// <summary>
    /// Sums the widths of switched-on sections, which needs one SecoesLigadas flag per section, and
    /// returns 0 if dose, speed, width or calibration is not positive. Speed/3.6 gives m/s; times
    /// width gives m²/s; /10000 gives hectares per second; ×60 gives per minute. Multiplying by
    /// dose per hectare and dividing by product per turn gives turns per minute. Example: dose 200,
    /// 10 km/h, 6 m and calibration 0.5 give 0.1 ha/min, so 20 per minute and 40 rpm.
    /// </summary>
    public float RpmParaDose(float dose, float velocidadeKmH)
    {
        var largura = (float)(Controlador?.ConfiguracaoControlador.SessaoDeTrabalho.Secoes.Where((_, i) => SecoesLigadas[i])
            .Sum(secao => secao.Largura.Value) ?? 0);
        var calibracao = Parametros.CalibracaoProdutoUm ?? 0;
        if (dose <= 0 || velocidadeKmH <= 0 || largura <= 0 || calibracao <= 0)
            return 0;
        var rpm = dose * (velocidadeKmH / 3.6f) * largura * 60f / (calibracao * 10000f);
        // The minimum defaults to 0, and the maximum applies only when positive, so 40 rpm with a
        // maximum of 30 gives 30. Math.Clamp throws if the minimum exceeds that maximum.
        return Math.Clamp(rpm, Parametros.RpmLimiteMinimoP1 ?? 0, Parametros.RpmLimiteMaximoP1 is > 0 and var maximo ? maximo : float.MaxValue);
    }

    /// <summary>
    /// Speed is taken only from an active simulation, otherwise it is 0. The dose is the simulated
    /// Dose1 when simulating and positive, else DoseProduto1. Status off forces 0 rpm. The target
    /// goes to motor section 0 with turns and time left null.
    /// </summary>
    private async Task AtualizarMotor()
    {
        if (Controlador is null || TesteEmDesenvolvimentoCalibra || TesteEmDesenvolvimentoRpm || TesteEmDesenvolvimentoVolume)
            return;
        var simulada = servicoComandoFertil.VelocidadeSimulada;
        var velocidade = StatusSimulado && simulada is not null ? simulada.VelocidadeSimulada.Value : 0;
        var dose = StatusSimulado && simulada is { Dose1: > 0 } ? simulada.Dose1 : ((ComandoFertil)ComandoAtual).DoseProduto1;
        var rpm = Controlador.StatusControlador.Status ? RpmParaDose(dose, velocidade) : 0;
        await bus.Send(new AcionarMotor(SessaoDoDispositivo.Identidade.IdentidadeDispositivo, 0, rpm, null, null)).WithSync();
    }

    /// <summary>
    /// Latch so the low-level alarm is recorded only once; a product 1 refill and the tank-capacity
    /// command clear it.
    /// </summary>
    private bool alarmeNivelAtivo;

    /// <summary>
    /// Drops the reading if the query fails or Controlador was replaced during the await, so the
    /// counters of a finished session are not updated.
    /// </summary>
    private async Task LerEletronica(ControladorFertil controlador)
    {
        var consulta = await bus.Send(new ObterEstadoMotor(SessaoDoDispositivo.Identidade.IdentidadeDispositivo, 0)).WithSync();
        if (!consulta.TryGetValue(out var estado, out _) || Controlador != controlador)
            return;
        Sensores.RpmRealUm = estado.Rpm;
        OnPropertyChanged(nameof(Sensores));
        // A reading below the previous one is taken as a restarted counter and counted in full:
        // previous 120 and now 125 gives 5; previous 120 and now 3 gives 3.
        var voltas = estado.Voltas < voltasMedidas ? estado.Voltas : estado.Voltas - voltasMedidas;
        voltasMedidas = estado.Voltas;
        // Turns times product per turn is deducted from product 1, floored at 0; an unset quantity
        // stays unset.
        var produto = voltas * (Parametros.CalibracaoProdutoUm ?? 0);
        if (Indicadores.QuantidadeProduto1 is { } quantidade)
            Indicadores.QuantidadeProduto1 = Math.Max(0, quantidade - produto);
        // Each poll adds 0.5 s to productive time when both the motor and the status are on, and
        // otherwise to idle time.
        if (estado.Ligado && controlador.StatusControlador.Status)
            Indicadores.TempoProdutivo = (Indicadores.TempoProdutivo ?? Second.Zero) + new Second(0.5f);
        else
            Indicadores.TempoImprodutivo = (Indicadores.TempoImprodutivo ?? Second.Zero) + new Second(0.5f);
        OnPropertyChanged(nameof(Indicadores));
        await VerificarNivelDoTanque(controlador.ConfiguracaoControlador.SessaoDeTrabalho).WithSync();
    }

    /// <summary>
    /// Records an alarm only when it is not latched, product 1 quantity, a positive capacity and a
    /// level are all set, and the quantity is at or below capacity × level / 100. For example,
    /// capacity 1000 and level 20 give 200, so 200 triggers and 201 does not.
    /// </summary>
    private async Task VerificarNivelDoTanque(SessaoDeTrabalhoFertil sessaoDeTrabalho)
    {
        if (alarmeNivelAtivo || Indicadores.QuantidadeProduto1 is not { } quantidade || Parametros.CapacidadeDoTanqueP1 is not > 0 ||
            Parametros.NivelDoAlarme is not { } nivel || quantidade > Parametros.CapacidadeDoTanqueP1.Value * nivel / 100)
            return;
        alarmeNivelAtivo = true;
        var identidade = new IdentidadeApontamentoAlarme(new IdentidadeAlarme("NivelBaixoDoTanque"), CoarseSolribexEpochDateTime.FromDateTime(DateTime.Now));
        var apontamento = new ApontamentoAlarme(identidade, sessaoDeTrabalho.Identidade);
        // The summarized entry is numbered from 1, after the alarms already listed in this model.
        var resumido = new ApontamentoAlarmeResumido(identidade, ListaApontamentoAlarmes.Count + 1, sessaoDeTrabalho.Identidade);
        ListaApontamentoAlarmes.Add(apontamento);
        ListaApontamentoAlarmesResumido.Add(resumido);
        ListBibliotecaAlarme.Add(new BibliotecaAlarme(identidade.IdentidadeAlarme.Nome, identidade.DataHora.ToDateTime()));
        var dispositivo = SessaoDoDispositivo.Identidade.IdentidadeDispositivo;
        await bus.Send(new CadastrarApontamentoAlarme<SensoresFertil>(dispositivo, sessaoDeTrabalho.IdentidadeTrabalhoPorAplicacaoApontado, apontamento)).WithSync();
        await bus.Send(new CadastrarApontamentoAlarmeResumido<SensoresFertil>(dispositivo, sessaoDeTrabalho.IdentidadeTrabalhoPorAplicacaoApontado, resumido)).WithSync();
    }
}

/// <summary>
/// The subclasses differ only in the type they pass on. The electric and fixed-rate electric models
/// both pass Eletrico, and the two hydraulic models both pass Hidraulico.
/// </summary>
public sealed class ModeloAplicacaoControladorFertilNenhum(Bus bus, ServicoComandoFertil servicoComandoFertil)
    : ModeloAplicacaoControladorFertil(bus, servicoComandoFertil, IdentidadeTipoControladorFertil.Nenhum);

public sealed class ModeloAplicacaoControladorFertilMotorHidraulico(Bus bus, ServicoComandoFertil servicoComandoFertil)
    : ModeloAplicacaoControladorFertil(bus, servicoComandoFertil, IdentidadeTipoControladorFertil.Hidraulico);

public sealed class ModeloAplicacaoControladorFertilMotorEletrico(Bus bus, ServicoComandoFertil servicoComandoFertil)
    : ModeloAplicacaoControladorFertil(bus, servicoComandoFertil, IdentidadeTipoControladorFertil.Eletrico);

public sealed class ModeloAplicacaoControladorFertilMotorEletricoTaxaFixa(Bus bus, ServicoComandoFertil servicoComandoFertil)
    : ModeloAplicacaoControladorFertil(bus, servicoComandoFertil, IdentidadeTipoControladorFertil.Eletrico);

public sealed class ModeloAplicacaoControladorFertilMotorHidraulicoTresProdutos(Bus bus, ServicoComandoFertil servicoComandoFertil)
    : ModeloAplicacaoControladorFertil(bus, servicoComandoFertil, IdentidadeTipoControladorFertil.Hidraulico);

public sealed class ModeloAplicacaoControladorFertilMotorPosicional(Bus bus, ServicoComandoFertil servicoComandoFertil)
    : ModeloAplicacaoControladorFertil(bus, servicoComandoFertil, IdentidadeTipoControladorFertil.Posicional);
