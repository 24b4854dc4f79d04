/*
 * Presentation model for the navigation screen of an electric fertilizer application: it holds the
 * shape maps, the navigation and perspective flags and the device monitor that the view binds to,
 * and it relays commands to the bus and to the navigation controller. The constructor builds fresh
 * maps and a monitor and wires two asynchronous commands. CarregarShapeAoInicializar reads the
 * pointed work-per-application and, for one planning code, fetches its stored polygon information.
 * CarregandoShape goes the other way: it serializes the current ShapeMap and writes it back into
 * that work record as new planning information.
 */
#nullable disable

using Solribex.Framework.Aplicacao.Messaging;
using Solribex.Maquina.Cadastro.DominioCapacidade.Mensagens.ModuloBase.Trabalhos;
using Solribex.Maquina.Cadastro.DominioCapacidade.Mensagens.ModuloBase.Trabalhos.Dados;
using Solribex.Maquina.Cadastro.DominioControlador.Mensagens;
using Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloBase.TrabalhosPorAplicacao;
using Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloFertil.Alarmes;
using Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloFertil.Indicadores;
using Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloFertil.Sensores;
using Solribex.Maquina.Cadastro.DominioOperacao.Mensagens.TelemetriasContinua;
using Solribex.Maquina.Cadastro.DominioOperacao.Mensagens.TelemetriasContinuaResumida;
using Solribex.Maquina.Controladores.ModeloAplicacao.Fertil.ModeloAplicacaoControlador;
using Solribex.Maquina.Controladores.Mensagens.DispositivosTrabalhandoPorAplicacao;
using Solribex.Maquina.Mensagens.ModuloEmbarcado.Componentes.Dados;
using Solribex.Maquina.Mensagens.ModuloCapacidade.TrabalhosPorAplicacao.Dados;
using Solribex.Maquina.Mensagens.ModuloCapacidade.TrabalhosPorAplicacao;
using Solribex.Maquina.Mensagens.ModuloCapacidade.Trabalhos.Dados;
using Solribex.Maquina.Mensagens.ModuloCapacidade.Trabalhos;
using Solribex.Mathematics.Model.Drawing;
using Solribex.Mathematics.Model.Legends;
using Solribex.Mathematics.Model.GeoMapping;
using Solribex.Presentation.View;
using Solribex.Presentation.View.UseCase;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;

using Solribex.Threading;

namespace Solribex.Maquina.Controladores.ModeloApresentacao.Aplicativos.Fertil.ModuloEletricoAplicativo;

public class ModeloApresentacaoNavegacaoFertilEletrico : PresentationModelBase<Void, Void>
{
	private readonly MessageDialog messageDialog;
	private readonly NavigationController navigationController;
	private readonly PresenterBase<ModeloApresentacaoQuantidadeDeProdutoEletrico, Void, Void> apresentacaoQuantidadeDeProduto;
	private ShapeMap shapeMap;
	private ShapeMap shapeMapKdTree;
	private MonitorDispositivos monitorDispositivos;
	private bool perspectiveMode;
	private bool navigationMode;
	private ICommand comandoAbastecer;
	private InformacaoShapePoligono informacaoShapePoligono;

	/// <summary>
	/// The two fixed legends are built from the same colors; they differ only in the first
	/// component of the paint color, which is 0 here and 150 below.
	/// </summary>
	private LegendWithPaint legendaTelemetriaContinuaResumida = new LegendaFixa(new Solribex.Mathematics.Model.Drawing.Color(150,118,253,158), new Solribex.Mathematics.Model.Drawing.Paint(0.0f,new Solribex.Mathematics.Model.Drawing.Color(0,118,253,158),true));
	private LegendWithPaint legendaTelemetriaContinua = new LegendaFixa(new Solribex.Mathematics.Model.Drawing.Color(150, 118, 253, 158), new Solribex.Mathematics.Model.Drawing.Paint(0.0f, new Solribex.Mathematics.Model.Drawing.Color(150, 118, 253, 158), true));

	public ObservableCollection<IdentidadeComponente> SensoresAnalogicos { get; } = new ObservableCollection<IdentidadeComponente>();

	//Informacoes Trabalho
	public ObservableCollection<InformacaoShapePoligono> ColecaoDeInformacaoShapePoligono { get; } = new ObservableCollection<InformacaoShapePoligono>();
        
	public ObservableCollection<InformacaoShapeLinha> ColecaoDeInformacaoShapeLinha { get; } = new ObservableCollection<InformacaoShapeLinha>();
        
	public ObservableCollection<InformacaoShapePonto> ColecaoDeInformacaoShapePonto { get; } = new ObservableCollection<InformacaoShapePonto>();

	public ModeloApresentacaoNavegacaoFertilEletrico(Solribex.Framework.Aplicacao.Messaging.Bus bus, MessageDialog messageDialog, ModeloAplicacaoControladorFertilMotorEletrico modeloAplicacaoControladorFertilMotorEletrico, System.Threading.SynchronizationContext synchronizationContext, PresenterBase<ModeloApresentacaoQuantidadeDeProdutoEletrico, Void, Void> apresentacaoQuantidadeDeProduto, NavigationController navigationController)
	{
		Bus = bus;
		this.messageDialog = messageDialog;
		ModeloAplicacaoControladorFertilMotorEletrico = modeloAplicacaoControladorFertilMotorEletrico;
		SynchronizationContext = synchronizationContext;
		this.apresentacaoQuantidadeDeProduto = apresentacaoQuantidadeDeProduto;
		this.navigationController = navigationController;
		// These are replaced only through SetMonitorDispositivos or the setters, which raise
		// PropertyChanged so bindings pick up the new instance.
		MonitorDispositivos = new MonitorDispositivos(bus, synchronizationContext);
		ShapeMap = new ShapeMap(ShapeType.Polygon);
		ShapeMapKdTree = new ShapeMap(ShapeType.Polygon);
		// Both commands run their handler through SynchronizedCommand in asynchronous mode; the
		// handlers are CarregandoShape and FuncaoAbastecer.
		ExibirCarregarShape = new SynchronizedCommand(CarregandoShape, SynchronizationBehavior.Asynchronous, true);
		ComandoAbastecer = new SynchronizedCommand(FuncaoAbastecer, SynchronizationBehavior.Asynchronous, true);
	}

	public Bus Bus { get; }
	public ICommand ExibirCarregarShape { get; }
	public CancellationToken CancellationToken { get; }
	/// <summary>
	/// Setters compare by Equals first, so assigning the same map again raises no PropertyChanged.
	/// </summary>
	public ShapeMap ShapeMap { get => this.shapeMap;
		set { if (Equals(this.shapeMap, value)) return; this.shapeMap = value; OnPropertyChanged(); } }

		public ShapeMap ShapeMapKdTree {
		get => this.shapeMapKdTree;
		set { if (Equals(this.shapeMapKdTree, value)) return; this.shapeMapKdTree = value; OnPropertyChanged(); }
	}

	public ModeloAplicacaoControladorFertilMotorEletrico ModeloAplicacaoControladorFertilMotorEletrico { get; }
	public MonitorDispositivos MonitorDispositivos {
		get => monitorDispositivos;
		private set { if (Equals(monitorDispositivos, value)) return; monitorDispositivos = value; OnPropertyChanged(); }
	}

	public System.Threading.SynchronizationContext SynchronizationContext { get; }
	/// <summary>
	/// Kept so that a true value also implies NavigationMode is true: SetPerspectiveMode sets both,
	/// and SetNavigationMode is ignored while this is on.
	/// </summary>
	public bool PerspectiveMode {
		get => perspectiveMode;
		private set {
			if (perspectiveMode == value) return;
			perspectiveMode = value;
			OnPropertyChanged();
		}
	}

	public bool NavigationMode {
		get => navigationMode;
		private set {
			if (navigationMode == value) return;
			navigationMode = value;
			OnPropertyChanged();
		}
	}

	public ICommand ComandoAbastecer {
		get => comandoAbastecer;
		set { if (Equals(comandoAbastecer, value)) return; comandoAbastecer = value; OnPropertyChanged(); }
	}

	/// <summary>
	/// Forwards to the controller model's command, so the view binds to whatever instance that
	/// model exposes at read time.
	/// </summary>
	public ICommand ComandoAlterarStatus => ModeloAplicacaoControladorFertilMotorEletrico.ComandoAlterarStatus;

	public InformacaoShapePoligono InformacaoShapePoligono {
		get => informacaoShapePoligono;
		private set { if (Equals(informacaoShapePoligono, value)) return; informacaoShapePoligono = value; OnPropertyChanged(); }
	}

	public void SetMonitorDispositivos(MonitorDispositivos monitorDispositivos)
	{
		MonitorDispositivos = monitorDispositivos;
	}
        
	public async Task CarregarShapeAoInicializar()
	{
		// Looks up the work-per-application pointed to by the controller's work session; if the
		// lookup fails, nothing is assigned and InformacaoShapePoligono keeps its previous value.
		var obter = await Solribex.TaskExtensions.WithSync(RepositorioTrabalhoPorAplicacao.Obter<MetasSensorFertil, MetasAlarmeFertil, MetasIndicadorFertil>(Bus, ModeloAplicacaoControladorFertilMotorEletrico.Identidade.IdentidadeDispositivo, ModeloAplicacaoControladorFertilMotorEletrico.Controlador.ConfiguracaoControlador.SessaoDeTrabalho.IdentidadeTrabalhoPorAplicacaoApontado,CancellationToken));
            
		if(obter.TryGetValue(out var trabalhoPorAplicacao,out var avisos))
		{
			//Caso o Trabalho Tenha sido criado apartir de um Shape,ele obtem o shape no repositorio de shapes para usar na tela de trabalho
			if(trabalhoPorAplicacao.InformacaoPlanejamento.Code==6)
			{
				// The query reuses the record's own planning information as its key, so the
				// polygon data returned is the one stored for that plan.
				var consultaTrabalho = new ObterInformacaoTrabalho<InformacaoShapePoligono>(ModeloAplicacaoControladorFertilMotorEletrico.Identidade.IdentidadeDispositivo, trabalhoPorAplicacao.InformacaoPlanejamento);

				var resultadoTrabalho = await Solribex.TaskExtensions.NoSync(Bus.Send(consultaTrabalho, CancellationToken));

				if (resultadoTrabalho.TryGetValue(out var informacaoTrabalhoObtida, out var avisosTrabalho))
				{
					// A failed query clears the property to null rather than leaving an earlier
					// polygon on screen.
					InformacaoShapePoligono = informacaoTrabalhoObtida;
				}
				else
				{
					InformacaoShapePoligono = null;
				}
			}
		}
	}
        
        
	public async Task CarregandoShape()
	{
		// Returns quietly when there is no controller or no map, since the device identity and the
		// polygons both come from them.
		if(ModeloAplicacaoControladorFertilMotorEletrico.Controlador==null)
			return;
		
		if (ShapeMap == null)
			return;
		
		// The whole map is converted, so every polygon currently in ShapeMap ends up in the
		// serialized payload.
		InformacaoShapePoligono listOfPolygons = ShapeMap.ToInformacaoShapePoligono(); 

		var consulta = new ObterInformacaoSerializada<InformacaoShapePoligono>(ModeloAplicacaoControladorFertilMotorEletrico.Controlador.Identidade.IdentidadeDispositivo, listOfPolygons);

		var resultado = await Solribex.TaskExtensions.WithSync(Bus.Send(consulta,CancellationToken));

		// If serialization fails, the method ends without a message and the stored work is left
		// unchanged.
		if (resultado.TryGetValue(out var informacaoSerializada, out var avisos))
		{
			// ObterOuInicializar is used here, unlike the plain Obter at startup, so a work record
			// is created when none exists yet for the pointed identity.
			var consultaTrabalhoPorAplicacao = await Solribex.TaskExtensions.WithSync(RepositorioTrabalhoPorAplicacao.ObterOuInicializar<MetasSensorFertil, MetasAlarmeFertil, MetasIndicadorFertil>(Bus,ModeloAplicacaoControladorFertilMotorEletrico.Controlador.Identidade.IdentidadeDispositivo, ModeloAplicacaoControladorFertilMotorEletrico.Controlador.ConfiguracaoControlador.SessaoDeTrabalho.IdentidadeTrabalhoPorAplicacaoApontado,CancellationToken));

			if(!consultaTrabalhoPorAplicacao.TryGetValue(out var trabalhoPorAplicacao,out var avisosTrabalhoPorAplicacao))
			{
				// Shows the warnings as an error dialog and stops, so no change is sent.
				await Solribex.TaskExtensions.WithSync(messageDialog.ShowAsync(avisosTrabalhoPorAplicacao.ToString(), "ERRO", EventLevel.Error,MessageDialogResult.Cancel));
				return;
			}

			// Rebuilds the record with the serialized shape as its planning information; identity
			// and execution info are cloned, and dates, goals and summaries are carried over as
			// they are.
			trabalhoPorAplicacao = new TrabalhoPorAplicacao<MetasSensorFertil, MetasAlarmeFertil, MetasIndicadorFertil>(trabalhoPorAplicacao.Identidade.Clone(),informacaoSerializada!,trabalhoPorAplicacao.InformacaoExecucao.Clone(),trabalhoPorAplicacao.DataInicio,trabalhoPorAplicacao.DataFim,trabalhoPorAplicacao.MetaSensor,trabalhoPorAplicacao.MetaAlarme,trabalhoPorAplicacao.MetaIndicador,trabalhoPorAplicacao.ResumoSensor,trabalhoPorAplicacao.ResumoAlarme,trabalhoPorAplicacao.ResumoIndicador);

			// The change is addressed to the device taken from the record's own work identity, not
			// from the controller, which matters if the two ever differ.
			await Solribex.TaskExtensions.WithSync(Bus.Send(new AlterarTrabalhoPorAplicacao(trabalhoPorAplicacao.Identidade.IdentidadeTrabalho.IdentidadeDispositivo, trabalhoPorAplicacao.CriarTrabalhoPorAplicacao()),CancellationToken));
		}
                
	}
	/// <summary>
	/// Turning perspective on sets NavigationMode first, so any listener that reacts to
	/// PerspectiveMode already sees navigation active. Turning it off leaves NavigationMode as it
	/// was.
	/// </summary>
	public void SetPerspectiveMode(bool perspectiveMode)
	{
		if (perspectiveMode)
		{
			NavigationMode = true;
			PerspectiveMode = true;
			return; 
		} 
		PerspectiveMode = false;
	}
	/// <summary>
	/// While perspective is active navigation cannot be switched off here; the call is dropped.
	/// </summary>
	public void SetNavigationMode(bool navigationMode)
	{
		if (PerspectiveMode)
			return;
		NavigationMode = navigationMode;
	}
	/// <summary>
	/// The setters skip equal values, so flipping a flag false and then true is what forces two
	/// PropertyChanged events even when it was already true; the view's reaction to that event is
	/// presumably what recenters the vehicle. Runs on the stored synchronization context so the
	/// events are raised there.
	/// </summary>
	public void CenterVehicleOnScreen()
	{
		var syncContext = SynchronizationContext;
		ContextSwitcher.SwitchTo(syncContext);

		if (PerspectiveMode)
		{
			// With perspective on, both flags are cleared and set again in this order, so
			// NavigationMode is already true whenever PerspectiveMode is true, and both end as
			// true.
			PerspectiveMode = false;//faz a função de modo de navegação nadir
			NavigationMode = false;
			NavigationMode = true;
			PerspectiveMode = true;
			return;
		}

		NavigationMode = false;
		NavigationMode = true;
	}

	protected override Task OnRunFinishing() => Task.CompletedTask;

	protected override Task OnRunStarting(Void input) => Task.CompletedTask;

	/// <summary>
	/// Gives every newly added continuous-telemetry collection the shared fixed legend. An empty
	/// sender collection returns early, and actions other than Add are ignored.
	/// </summary>
	private void ColecaoDeColecaoTelemetriaContinuaOnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
	{
		if (sender != null && ((ObservableCollection<ColecaoTelemetriaContinua>)sender).Count==0)
			return;
		
		switch (e.Action)
		{
			case NotifyCollectionChangedAction.Add:
				if (e.NewItems == null)
					break;
				foreach (var colecaoTelemetriaContinua in e.NewItems)
				{
					((ColecaoTelemetriaContinua)colecaoTelemetriaContinua).Legenda = legendaTelemetriaContinua;
				}
				break;
		}
	}

	/// <summary>
	/// Same handling as above for the summarized telemetry collections, using the summarized legend
	/// instead.
	/// </summary>
	private void ColecaoDeColecaoTelemetriaContinuaResumidaOnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
	{
		if (sender != null && ((ObservableCollection<ColecaoTelemetriaContinuaResumida>)sender).Count==0)
			return;
		switch (e.Action)
		{
			case NotifyCollectionChangedAction.Add:
				if (e.NewItems == null)
					break;
				foreach (var colecaoTelemetriaContinua in e.NewItems)
				{
					((ColecaoTelemetriaContinuaResumida)colecaoTelemetriaContinua).Legenda = legendaTelemetriaContinuaResumida;
				}
				break;
		}
	}

	/// <summary>
	/// Pushes the shared product-quantity presenter onto the navigation stack; the same instance is
	/// pushed each time the command runs.
	/// </summary>
	private async Task FuncaoAbastecer()
	{
		await Solribex.TaskExtensions.WithSync(navigationController.PushAsync(apresentacaoQuantidadeDeProduto));
	}
}
