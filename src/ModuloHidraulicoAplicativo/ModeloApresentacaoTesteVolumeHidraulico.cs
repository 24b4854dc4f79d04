/*
 * Runs a timed volume test for a hydraulic fertilizer motor from a screen model.
 * InitializarParametrosAplicativoSpreader must load the spreader parameters first, because both
 * test commands do nothing while those parameters or the controller are null. Starting a test
 * clears the controller's other test modes, sends the collected weight and calibration RPM through
 * the volume test command, and arms a timer sized from those values. The timer tick or the stop
 * command then clears the volume-test flag and raises EventVolumeFinalizou; the stop command also
 * resends the volume command with zero weight and RPM.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using System.Threading;
using System.Timers;
using Timer = System.Timers.Timer;
using Solribex.Framework.Aplicacao.Messaging;
using Solribex.Presentation.View;
using Solribex.Presentation.View.UseCase;
using Solribex.Mathematics.Model.Dimensions.Mass;
using Solribex.Maquina.Mensagens.ModuloCapacidade.Aplicativos.Dados.Parametros;
using Solribex.Maquina.Cadastro.DominioCapacidade.Mensagens.ModuloBase.DispositivosAplicativo;
using Solribex.Maquina.Cadastro.DominioCapacidade.Mensagens.ModuloSpreader.Aplicativos;
using Solribex.Maquina.Cadastro.DominioCapacidade.Mensagens.ModuloSpreader.DispositivoAplicativos;
using Solribex.Maquina.Controladores.Mensagens.Fertil;
using Solribex.Maquina.Controladores.Mensagens.ModuloControladorFertil.Comandos.Teste;
using Solribex.Maquina.Controladores.ModeloAplicacao;
using Solribex.Maquina.Controladores.ModeloAplicacao.Fertil.ModeloAplicacaoControlador;
using Solribex.Maquina.Mensagens.ModuloCapacidade.DispositivosAplicativo;

namespace Solribex.Maquina.Controladores.ModeloApresentacao.Aplicativos.Fertil.ModuloHidraulicoAplicativo;

/// <summary>
/// Modelo de apresentação para teste de volume hidráulico.
/// </summary>
public class ModeloApresentacaoTesteVolumeHidraulico
    : PresentationModelBase<Void, Void>
{
    private readonly Bus bus;
    private readonly NavigationController navigationController;
    private readonly MessageDialog messageDialog;
    
    /// <summary>
    /// One timer is created in the constructor and reused for every run. Its Elapsed handler is
    /// attached on each start and detached when the run ends by elapsing or by the stop command.
    /// </summary>
    private Timer timer;
    
    /// <summary>
    /// Retorna ou define o comando para voltar à tela anterior.
    /// </summary>
    public ICommand ComandoVoltar
    {
        get => comandoVoltar;
        // The setters in this class skip equal values, so bound views are notified only when the
        // value actually changes.
        set
        {
            if (Object.Equals(comandoVoltar, value)) return;
            comandoVoltar = value;
            OnPropertyChanged(nameof(ComandoVoltar));
        }
    }

	public ICommand ComandoPararTesteFertilPeso
	{
		get => comandoPararTesteFertilPeso;
		set
		{
			if (Object.Equals(comandoPararTesteFertilPeso, value)) return;
			comandoPararTesteFertilPeso = value;
			OnPropertyChanged(nameof(ComandoPararTesteFertilPeso));
		}
	}
	
	public ICommand ComandoIniciarTesteFertilPeso
	{
		get => comandoIniciarTesteFertilPeso;
		set
		{
			if (Object.Equals(comandoIniciarTesteFertilPeso, value)) return;
			comandoIniciarTesteFertilPeso = value;
			OnPropertyChanged(nameof(ComandoIniciarTesteFertilPeso));
		}
	}
	
	/// <summary>
	/// Raised when a volume test ends, either after the timer elapses or through the stop command.
	/// </summary>
	public event EventHandler EventVolumeFinalizou;
	
	/// <summary>
	/// Contexto de execução da ação que irá atualizar a interface.
	/// </summary>
	public SynchronizationContext SynchronizationContext { get; }
	
	public ParametrosAplicativoSpreader ParametrosAplicativoSpreader
	{
		get => parametrosAplicativoSpreader;
		set
		{
			if (Object.Equals(parametrosAplicativoSpreader, value)) return;
			parametrosAplicativoSpreader = value;
			OnPropertyChanged(nameof(ParametrosAplicativoSpreader));
		}
	}

	/// <summary>
	/// Weight in kilograms sent with the volume command. It also sets the length of the test timer.
	/// </summary>
	public float PesoColetado
	{
		get => pesoColetado;
		set
		{
			if (pesoColetado == value) return;
			pesoColetado = value;
			OnPropertyChanged(nameof(PesoColetado));
		}
	}
	
	public bool TesteInicializado
	{
		get => testeInicializado;
		set
		{
			if (testeInicializado == value) return;
			testeInicializado = value;
			OnPropertyChanged(nameof(TesteInicializado));
		}
	}
	
	public ModeloAplicacaoControladorFertilMotorHidraulico ModeloAplicacaoControladorFertilMotorHidraulico { get; }
	public ModeloApresentacaoConfiguracaoDoAplicativoHidraulico ModeloApresentacaoConfiguracaoDoAplicativoHidraulico { get; }
	public ModeloApresentacaoTesteCalibracaoHidraulico ModeloApresentacaoTesteCalibracaoHidraulico { get; }
	
    /// <summary>
    /// Inicializa uma nova instância de <see cref="ModeloApresentacaoTesteVolumeHidraulico"/>.
    /// </summary>
    public ModeloApresentacaoTesteVolumeHidraulico(
	    Bus bus, 
	    NavigationController navigationController, 
	    SynchronizationContext synchronizationContext, 
	    MessageDialog messageDialog, 
	    ModeloAplicacaoControladorFertilMotorHidraulico modeloAplicacaoControladorFertilMotorHidraulico,
	    ModeloApresentacaoConfiguracaoDoAplicativoHidraulico modeloApresentacaoConfiguracaoDoAplicativoHidraulico, 
	    ModeloApresentacaoTesteCalibracaoHidraulico modeloApresentacaoTesteCalibracaoHidraulico)
    {
	    ComandoVoltar = new SynchronizedCommand(() => Voltar());
        
        this.bus = bus;
        this.navigationController = navigationController;
        this.SynchronizationContext = synchronizationContext;
        this.messageDialog = messageDialog;
        
        ModeloAplicacaoControladorFertilMotorHidraulico = modeloAplicacaoControladorFertilMotorHidraulico;
        
        // Both test commands are bound here, so the view can start and stop a volume test without
        // further setup.
        ComandoIniciarTesteFertilPeso = new SynchronizedCommand(FuncaoComandoIniciarTesteFertilPeso);
        
        ComandoPararTesteFertilPeso = new SynchronizedCommand(FuncaoComandoPararTesteFertilPeso);
        
        this.ModeloApresentacaoConfiguracaoDoAplicativoHidraulico = modeloApresentacaoConfiguracaoDoAplicativoHidraulico;

        // The empty handler keeps the event non-null, so the direct Invoke calls later do not
        // throw when no view has subscribed.
        EventVolumeFinalizou += (_, _) =>
        {
	        
        };
        
        timer = new Timer();

        this.ModeloApresentacaoTesteCalibracaoHidraulico = modeloApresentacaoTesteCalibracaoHidraulico;
    }
    
    public async void InitializarParametrosAplicativoSpreader()
    {
	    // OBTENDO REPOSITORIO DO DISPOSIPOSITIVIO 

	    Result<
		    DispositivoAplicativo<ParametrosAplicativoSpreader>,
		    AvisosDispositivoAplicativo
	    > consultaDispAplicativo = await RepositorioDispositivoAplicativoSpreader.ObterOuInicializar(
		    bus,
		    this.ModeloAplicacaoControladorFertilMotorHidraulico.SessaoDoDispositivo.Identidade.IdentidadeDispositivo,
		    this.ModeloAplicacaoControladorFertilMotorHidraulico.SessaoDoDispositivo.Identidade.IdentidadeDispositivo
	    ).NoSync();

	    // If the lookup fails, the current parameters are left as they are. In that case the test
	    // commands keep returning early.
	    if (consultaDispAplicativo.TryGetValue(out var dispositivoAplicativo, out _))
	    {
		    var parametros = dispositivoAplicativo.Parametros.ListarParametros();
				    
		    this.ParametrosAplicativoSpreader = ParametrosAplicativoSpreader.Criar(
			    parametros
		    );
	    }
    }
    
    protected override Task OnRunFinishing()
    {
	    return Task.CompletedTask;
    }

    protected override Task OnRunStarting(Void input)
    {
	    // Rebuilds the session list as 1..QuantidadeSessao only when its count differs. For
	    // example, with QuantidadeSessao 3 and two items, the list becomes [1, 2, 3]. If the count
	    // already matches, the contents are kept as they are.
	    if (this.ModeloApresentacaoConfiguracaoDoAplicativoHidraulico.ListaQuantidadeSessao.Count !=
	        this.ModeloApresentacaoConfiguracaoDoAplicativoHidraulico.QuantidadeSessao)
	    {
		    this.ModeloApresentacaoConfiguracaoDoAplicativoHidraulico.ListaQuantidadeSessao.Clear();

		    for (int i = 1; i <= this.ModeloApresentacaoConfiguracaoDoAplicativoHidraulico.QuantidadeSessao; ++i)
		    {
			    this.ModeloApresentacaoConfiguracaoDoAplicativoHidraulico.ListaQuantidadeSessao.Add(i);
		    }
	    }

        return Task.CompletedTask;
    }
    
    private async Task Voltar()
    {
	    // Removes this screen from the navigation stack, which returns to the previous screen.
	    await this.navigationController.PopAsync(this).WithSync();
    }

    private void FuncaoComandoIniciarTesteFertilPeso()
    {
	    // The controller and the loaded parameters are both required. Without them the command
	    // does nothing.
	    if (ModeloAplicacaoControladorFertilMotorHidraulico.Controlador == null || ParametrosAplicativoSpreader == null) return;
		    
	    // An active controller is switched off before the test, and the simulated status and the
	    // calibration and RPM test flags are cleared, so that only the volume test stays marked as
	    // in progress.
	    if (ModeloAplicacaoControladorFertilMotorHidraulico.Controlador.StatusControlador.Status)
	    {
		    ModeloAplicacaoControladorFertilMotorHidraulico.ComandoAlterarStatus.Execute(false);
	    }
		    
	    if (ModeloAplicacaoControladorFertilMotorHidraulico.StatusSimulado)
	    {
		    ModeloAplicacaoControladorFertilMotorHidraulico.StatusSimulado = false;
	    }
	    
	    if(ModeloAplicacaoControladorFertilMotorHidraulico.TesteEmDesenvolvimentoCalibra)
	    {
		    ModeloAplicacaoControladorFertilMotorHidraulico.TesteEmDesenvolvimentoCalibra = false;
	    }
	    
	    if(ModeloAplicacaoControladorFertilMotorHidraulico.TesteEmDesenvolvimentoRpm)
	    {
		    ModeloAplicacaoControladorFertilMotorHidraulico.TesteEmDesenvolvimentoRpm = false;
	    }
		
	    // The flag is raised before the RPM check. The check lowers it again if it fails, but the
	    // other flags cleared above stay cleared.
	    ModeloAplicacaoControladorFertilMotorHidraulico.TesteEmDesenvolvimentoVolume = true;
		    
	    // The calibration RPM must be present and strictly above RpmLimiteMinimoP1. Otherwise no
	    // command is sent and no timer starts.
	    if (ParametrosAplicativoSpreader.RpmCalibracao is null || ParametrosAplicativoSpreader.RpmCalibracao <= ModeloAplicacaoControladorFertilMotorHidraulico.Parametros.RpmLimiteMinimoP1)
	    {
		    ModeloAplicacaoControladorFertilMotorHidraulico.TesteEmDesenvolvimentoVolume = false;
		    return;
	    }

	    ModeloAplicacaoControladorFertilMotorHidraulico.ComandoFertilVolume.Peso = new Kilogram(this.PesoColetado);
	    
	    // GetValueOrDefault only ever returns the real RPM here, because the check above already
	    // returned when it was null.
	    ModeloAplicacaoControladorFertilMotorHidraulico.ComandoFertilVolume.RpmTeste = ParametrosAplicativoSpreader.RpmCalibracao.GetValueOrDefault();
			
	    ModeloAplicacaoControladorFertilMotorHidraulico.ComandoTesteVolume.Execute(null);

	    // The weight is divided by the product-one calibration, which must be non-null. For
	    // example, 10 kg with a calibration of 2 gives 5.
	    float velocidade = ModeloAplicacaoControladorFertilMotorHidraulico.ComandoFertilVolume.Peso.Value / ModeloAplicacaoControladorFertilMotorHidraulico.Parametros.CalibracaoProdutoUm!.Value;

	    // The value from the previous line is divided by the RPM and multiplied by 60 * 1000. For
	    // example, 5 / 50 RPM = 0.1, which becomes 6000.
	    float tempoTeste = velocidade / ParametrosAplicativoSpreader.RpmCalibracao!.Value * 60 * 1000;

	    // A 3000 ms margin is added, so the example above fires after 9000 ms. With a zero weight
	    // the timer still gets a positive 3000 ms interval.
	    timer.Interval = tempoTeste + 3000;
	    timer.Elapsed += OnTimerElapsed;
	    // AutoReset is true, but the handler stops the timer and detaches itself on the first
	    // tick, so each run ends after one interval.
	    timer.AutoReset = true;
	    timer.Start();
    }
    
    private void OnTimerElapsed(object sender, ElapsedEventArgs e)
    {
	    // Elapsed runs on a thread-pool thread. Send moves the cleanup to the captured context and
	    // blocks until it finishes, so the flag change and the event happen on that context.
	    SynchronizationContext.Send(_ =>
	    {
		    timer.Elapsed -= OnTimerElapsed;
		    
		    timer.Stop();

		    ModeloAplicacaoControladorFertilMotorHidraulico.TesteEmDesenvolvimentoVolume = false;
				
		    EventVolumeFinalizou.Invoke(this, EventArgs.Empty);

	    }, null);
    }

    private void FuncaoComandoPararTesteFertilPeso()
    {
	    if (ModeloAplicacaoControladorFertilMotorHidraulico.Controlador == null || ParametrosAplicativoSpreader == null) return;

	    // The timer is stopped and its handler detached before anything else, so a pending tick
	    // cannot raise the end event a second time.
	    timer.Stop();
	    timer.Elapsed -= OnTimerElapsed;
	    // Zero weight and zero RPM are resent through the same volume test command that started
	    // the run.
	    ModeloAplicacaoControladorFertilMotorHidraulico.ComandoFertilVolume.Peso = new Kilogram(0f);
	    ModeloAplicacaoControladorFertilMotorHidraulico.ComandoFertilVolume.RpmTeste = 0f;
		    
	    ModeloAplicacaoControladorFertilMotorHidraulico.ComandoTesteVolume.Execute(null);

	    ModeloAplicacaoControladorFertilMotorHidraulico.TesteEmDesenvolvimentoVolume = false;
	    
	    // The end event is raised here as well, so listeners handle a manual stop the same way as
	    // a run that ran its full time.
	    EventVolumeFinalizou.Invoke(this, EventArgs.Empty);
    }
    
    private void FuncaoComandoSalvarNovaVolume()
    {
	    if (ParametrosAplicativoSpreader == null)
	    {
	    }
    }
	
    #region Propriedades

	private ICommand comandoVoltar;

	private ICommand comandoPararTesteFertilPeso;
	private ICommand comandoIniciarTesteFertilPeso;
	private ParametrosAplicativoSpreader parametrosAplicativoSpreader;
	private float pesoColetado;
	private bool testeInicializado;

	#endregion Propriedades
}
