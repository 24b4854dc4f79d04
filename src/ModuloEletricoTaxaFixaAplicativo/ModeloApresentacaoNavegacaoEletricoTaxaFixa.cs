/*
 * Backs the navigation screen of the fixed-rate electric fertilizer module. It holds the device
 * monitor, the map shape collections and the analog sensor list for binding. It also exposes the
 * controller's status command and a refuel command that pushes the product-quantity page. Two
 * flags, PerspectiveMode and NavigationMode, drive the map view. The Set methods keep perspective
 * from being on without navigation, and CenterVehicleOnScreen pulses both flags to force a
 * recenter. Two handlers assign fixed legends to continuous telemetry collections as those
 * collections are added.
 */
namespace Solribex.Maquina.Controladores.ModeloApresentacao.Aplicativos.Fertil.ModuloEletricoTaxaFixaAplicativo;

using System;

using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Solribex.Framework.Aplicacao.Messaging;
using Solribex.Maquina.Cadastro.DominioCapacidade.Mensagens.ModuloBase.Trabalhos.Dados;
using Solribex.Maquina.Cadastro.DominioControlador.Mensagens;
using Solribex.Maquina.Cadastro.DominioOperacao.Mensagens.TelemetriasContinua;
using Solribex.Maquina.Cadastro.DominioOperacao.Mensagens.TelemetriasContinuaResumida;
using Solribex.Maquina.Controladores.Mensagens.DispositivosTrabalhandoPorAplicacao;
using Solribex.Maquina.Controladores.ModeloApresentacao.Aplicativos.Fertil.ModuloEletricoAplicativo;
using Solribex.Maquina.Controladores.ModeloAplicacao;
using Solribex.Maquina.Controladores.ModeloAplicacao.Fertil.ModeloAplicacaoControlador;
using Solribex.Maquina.Mensagens.ModuloEmbarcado.Componentes.Dados;
using Solribex.Mathematics.Model.Drawing;
using Solribex.Mathematics.Model.Legends;
using Solribex.Presentation.View;
using Solribex.Presentation.View.UseCase;
using Solribex.Threading;
using Void = Solribex.Void;

public class ModeloApresentacaoNavegacaoEletricoTaxaFixa : PresentationModelBase<Void, Void>
{
  private readonly MessageDialog messageDialog;
  private readonly NavigationController navigationController;
  private readonly PresenterBase<ModeloApresentacaoQuantidadeDeProdutoEletrico, Void, Void> apresentacaoQuantidadeDeProduto;
  /// <summary>
  /// The summary and full continuous legends share the same legend colour and differ only in the
  /// first component of the paint colour.
  /// </summary>
  private LegendWithPaint legendaTelemetriaContinuaResumida = new LegendaFixa(new Color(150, 118, 253, 158), new Paint(0f, new Color(0, 118, 253, 158), true));
  private LegendWithPaint legendaTelemetriaContinua = new LegendaFixa(new Color(150, 118, 253, 158), new Paint(0f, new Color(150, 118, 253, 158), true));

  public ObservableCollection<IdentidadeComponente> SensoresAnalogicos { get; } = new ObservableCollection<IdentidadeComponente>();

  public ObservableCollection<InformacaoShapePoligono> ColecaoDeInformacaoShapePoligono { get; } = new ObservableCollection<InformacaoShapePoligono>();

  public ObservableCollection<InformacaoShapeLinha> ColecaoDeInformacaoShapeLinha { get; } = new ObservableCollection<InformacaoShapeLinha>();

  public ObservableCollection<InformacaoShapePonto> ColecaoDeInformacaoShapePonto { get; } = new ObservableCollection<InformacaoShapePonto>();

  public ModeloApresentacaoNavegacaoEletricoTaxaFixa(Bus bus, MessageDialog messageDialog, ModeloAplicacaoControladorFertilMotorEletricoTaxaFixa modeloAplicacaoControladorFertilMotorEletricoTaxaFixa, SynchronizationContext synchronizationContext, PresenterBase<ModeloApresentacaoQuantidadeDeProdutoEletrico, Void, Void> apresentacaoQuantidadeDeProduto, NavigationController navigationController)
  {
    this.Bus = bus;
    this.messageDialog = messageDialog;
    this.ModeloAplicacaoControladorFertilMotorEletricoTaxaFixa = modeloAplicacaoControladorFertilMotorEletricoTaxaFixa;
    this.SynchronizationContext = synchronizationContext;
    this.apresentacaoQuantidadeDeProduto = apresentacaoQuantidadeDeProduto;
    this.navigationController = navigationController;
    // A monitor built from the same bus and context is created up front, so MonitorDispositivos is
    // non-null right after construction. SetMonitorDispositivos may later replace it with any
    // value, null included, and it attaches or detaches no handlers.
    this.MonitorDispositivos = new MonitorDispositivos(bus, synchronizationContext);
    // The refuel command wraps FuncaoAbastecer using the Exclusive synchronization behaviour.
    this.ComandoAbastecer = new SynchronizedCommand(this.FuncaoAbastecer, SynchronizationBehavior.Exclusive, true);
  }

  public ModeloAplicacaoControladorFertilMotorEletricoTaxaFixa ModeloAplicacaoControladorFertilMotorEletricoTaxaFixa { get; }

  public Bus Bus { get; }

  public CancellationToken CancellationToken { get; }

  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  private MonitorDispositivos monitorDispositivos;
  public MonitorDispositivos MonitorDispositivos
  {
    get => monitorDispositivos;
    private set
    {
      if (Equals(monitorDispositivos, value))
        return;
      monitorDispositivos = value;
      OnPropertyChanged("MonitorDispositivos");
    }
  }

  public SynchronizationContext SynchronizationContext { get; }

  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  private bool perspectiveMode;
  public bool PerspectiveMode
  {
    get => perspectiveMode;
    private set
    {
      if (perspectiveMode == value)
        return;
      perspectiveMode = value;
      OnPropertyChanged("PerspectiveMode");
    }
  }

  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  private bool navigationMode;
  public bool NavigationMode
  {
    get => navigationMode;
    private set
    {
      if (navigationMode == value)
        return;
      navigationMode = value;
      OnPropertyChanged("NavigationMode");
    }
  }

  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  private ICommand comandoAbastecer;
  public ICommand ComandoAbastecer
  {
    get => comandoAbastecer;
    set
    {
      if (Equals(comandoAbastecer, value))
        return;
      comandoAbastecer = value;
      OnPropertyChanged("ComandoAbastecer");
    }
  }

  /// <summary>
  /// This forwards the controller's own command, so the view binds straight to the controller's
  /// status change and this class keeps no status state.
  /// </summary>
  public ICommand ComandoAlterarStatus => this.ModeloAplicacaoControladorFertilMotorEletricoTaxaFixa.ComandoAlterarStatus;

  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  private InformacaoShapePoligono informacaoShapePoligono;
  public InformacaoShapePoligono InformacaoShapePoligono
  {
    get => informacaoShapePoligono;
    private set
    {
      if (Equals(informacaoShapePoligono, value))
        return;
      informacaoShapePoligono = value;
      OnPropertyChanged("InformacaoShapePoligono");
    }
  }

  public void SetMonitorDispositivos(MonitorDispositivos monitorDispositivos) => this.MonitorDispositivos = monitorDispositivos;

  public void SetPerspectiveMode(bool perspectiveMode)
  {
    // Perspective requires navigation. Turning perspective on sets NavigationMode first, while
    // turning it off leaves NavigationMode as it was. For example, starting from navigation false
    // and perspective false, SetPerspectiveMode(true) gives both true. A later
    // SetPerspectiveMode(false) then gives navigation true and perspective false.
    if (perspectiveMode)
    {
      this.NavigationMode = true;
      this.PerspectiveMode = true;
    }
    else
      this.PerspectiveMode = false;
  }

  public void SetNavigationMode(bool navigationMode)
  {
    // Navigation changes are ignored while perspective is on, which keeps the rule that
    // perspective implies navigation. For example, SetNavigationMode(false) during perspective
    // leaves both flags true.
    if (this.PerspectiveMode)
      return;
    this.NavigationMode = navigationMode;
  }

  public void CenterVehicleOnScreen()
  {
    // ContextSwitcher.SwitchTo is called with the stored context before any flag changes, so the
    // change notifications come after the switch.
    ContextSwitcher.SwitchTo(this.SynchronizationContext);
    if (this.PerspectiveMode)
    {
      // The setters ignore unchanged values, so each flag is set to false and then back to true.
      // This raises two change notifications that bound views see as a transition. Perspective is
      // lowered first and raised last, so it is never on while navigation is off.
      this.PerspectiveMode = false;
      this.NavigationMode = false;
      this.NavigationMode = true;
      this.PerspectiveMode = true;
    }
    else
    {
      // Without perspective only navigation is pulsed, and PerspectiveMode stays false.
      this.NavigationMode = false;
      this.NavigationMode = true;
    }
  }

  protected override Task OnRunFinishing() => Task.CompletedTask;

  protected override Task OnRunStarting(Void input) => Task.CompletedTask;

  private void ColecaoDeColecaoTelemetriaContinuaOnCollectionChanged(
    object sender,
    NotifyCollectionChangedEventArgs e)
  {
    // The handler skips any event whose sender collection is empty. Otherwise only Add events with
    // items receive the continuous legend. The cast requires the sender to be an
    // ObservableCollection of ColecaoTelemetriaContinua.
    if (sender != null && ((ObservableCollection<ColecaoTelemetriaContinua>) sender).Count == 0)
      return;
    if (e.Action != NotifyCollectionChangedAction.Add || e.NewItems == null)
      return;
    foreach (ColecaoTelemetriaContinua colecao in e.NewItems)
      colecao.Legenda = this.legendaTelemetriaContinua;
  }

  private void ColecaoDeColecaoTelemetriaContinuaResumidaOnCollectionChanged(
    object sender,
    NotifyCollectionChangedEventArgs e)
  {
    // This applies the same filtering as the continuous handler but assigns the summary legend
    // instead.
    if (sender != null && ((ObservableCollection<ColecaoTelemetriaContinuaResumida>) sender).Count == 0)
      return;
    if (e.Action != NotifyCollectionChangedAction.Add || e.NewItems == null)
      return;
    foreach (ColecaoTelemetriaContinuaResumida colecao in e.NewItems)
      colecao.Legenda = this.legendaTelemetriaContinuaResumida;
  }

  private async Task FuncaoAbastecer()
  {
    // Pushes the product-quantity page with the injected presenter and awaits the push through
    // WithSync.
    await Solribex.TaskExtensions.WithSync<Void>(this.navigationController.PushAsync<ModeloApresentacaoQuantidadeDeProdutoEletrico>(this.apresentacaoQuantidadeDeProduto));
  }
}
