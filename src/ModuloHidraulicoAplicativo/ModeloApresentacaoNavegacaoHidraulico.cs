/*
 * Drives a hydraulic fertilizer map screen. It holds the camera mode flags, the shape and sensor
 * collections the view binds to, and the commands for refilling and changing status. On
 * construction it points the device monitor at the first-dose error sensor and a two-threshold
 * colour legend. While the screen runs, each device added to or replaced in the monitor's
 * per-application list gets that same legend and sensor, so the monitor and the devices follow one
 * colour scale. Refilling pushes the product-quantity presenter onto the navigation stack.
 * OnRunStarting and OnRunFinishing attach and detach the collection handler as a pair.
 */
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Windows.Input;
using Solribex.Framework.Aplicacao.Messaging;
using Solribex.Infraestrutura.Dependency;
using Solribex.Maquina.Cadastro.DominioCapacidade.Mensagens.ModuloBase.Trabalhos.Dados;
using Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloFertil.Sensores;
using Solribex.Maquina.Cadastro.DominioOperacao.Mensagens.TelemetriasContinua;
using Solribex.Maquina.Cadastro.DominioOperacao.Mensagens.TelemetriasContinuaResumida;
using Solribex.Maquina.Controladores.Mensagens.DispositivosTrabalhandoPorAplicacao;
using Solribex.Maquina.Controladores.Mensagens.Fertil;
using Solribex.Maquina.Controladores.ModeloAplicacao.Fertil.ModeloAplicacaoControlador;
using Solribex.Maquina.Controladores.ModeloAplicacao.Plantador;
using Solribex.Maquina.Controladores.ModeloApresentacao.Aplicativos.Fertil.ModuloEletricoAplicativo;
using Solribex.Maquina.Controladores.ModeloApresentacao.Aplicativos.Fertil.Utils;
using Solribex.Maquina.Mensagens.ModuloEmbarcado.Componentes.Dados;
using Solribex.Presentation.View;
using Solribex.Presentation.View.UseCase;
using Solribex.Presentation.View.UseCase.PresentationModels;
using Color = Solribex.Mathematics.Model.Drawing.Color;
using Paint = Solribex.Mathematics.Model.Drawing.Paint;

namespace Solribex.Maquina.Controladores.ModeloApresentacao.Aplicativos.Fertil.ModuloHidraulicoAplicativo;

public partial class ModeloApresentacaoNavegacaoHidraulico : PresentationModelBase<Void, Void>
{
    /// <summary>
    /// Fixed legend for summarised telemetry; it shares its first colour with
    /// legendaTelemetriaContinua and differs only in the paint colour's first component, 0 here
    /// versus 150 there.
    /// </summary>
    private readonly Mathematics.Model.Drawing.LegendWithPaint 
        legendaTelemetriaContinuaResumida = new Mathematics.Model.Legends.LegendaFixa(
            new Color(150, 118, 253, 158),
            new Paint(0f, new Color(0, 118, 253, 158), true)); 
    private readonly Mathematics.Model.Drawing.LegendWithPaint 
        legendaTelemetriaContinua = new Mathematics.Model.Legends.LegendaFixa(
            new Color(150, 118, 253, 158),
            new Paint(0f, new Color(150, 118, 253, 158), true)); 
    /// <summary>
    /// Get-only collections, so the view binds to one instance for the model's lifetime and sees
    /// changes through collection notifications rather than through property swaps.
    /// </summary>
    public ObservableCollection<IdentidadeComponente> SensoresAnalogicos { get; } = new ObservableCollection<IdentidadeComponente>();
    public ObservableCollection<InformacaoShapePoligono> ColecaoDeInformacaoShapePoligono { get; } = new ObservableCollection<InformacaoShapePoligono>();
    public ObservableCollection<InformacaoShapeLinha> ColecaoDeInformacaoShapeLinha { get; } = new ObservableCollection<InformacaoShapeLinha>();
    public ObservableCollection<InformacaoShapePonto> ColecaoDeInformacaoShapePonto { get; } = new ObservableCollection<InformacaoShapePonto>();
    
    private readonly MessageDialog messageDialog;
    /// <summary>
    /// Stored both here and in the MonitorDispositivos property; both refer to the instance passed
    /// to the constructor.
    /// </summary>
    private readonly MonitorDispositivos monitorDispositivos;
    private readonly NavigationController navigationController;
    private readonly PresenterBase<ModeloApresentacaoQuantidadeDeProdutoHidraulico, Void, Void> apresentacaoQuantidadeDeProduto;
    /// <summary>
    /// Built once in the constructor and shared by the device monitor and every device item styled
    /// later, so all of them colour values against the same thresholds.
    /// </summary>
    private readonly LegendaCustomColorCustomValuesStrategy legendaStrategy;
    public ModeloAplicacaoControladorFertilMotorHidraulico ModeloAplicacaoControladorFertilMotorHidraulico { get; }
    public Bus Bus { get; }
    
    private EnumDoseFertil _enumDoseProduto1;
    /// <summary>
    /// Selects which of the three dose parameters DoseAtual reads; the setter raises
    /// PropertyChanged only when the value actually changes.
    /// </summary>
    public EnumDoseFertil EnumDoseProduto1
    {
        get => _enumDoseProduto1;
        set
        {
            if (_enumDoseProduto1 == value) return;
            _enumDoseProduto1 = value;
            OnPropertyChanged();
        }
    }
    public CancellationToken CancellationToken { get; }
    public MonitorDispositivos MonitorDispositivos { get; }
    public SynchronizationContext SynchronizationContext { get; }

    public ModeloApresentacaoNavegacaoHidraulico(
        Bus bus,
        MessageDialog messageDialog, 
        ModeloAplicacaoControladorFertilMotorHidraulico modeloAplicacaoControladorFertilMotorHidraulico, 
        SynchronizationContext synchronizationContext, 
        PresenterBase<ModeloApresentacaoQuantidadeDeProdutoHidraulico, Void, Void> apresentacaoQuantidadeDeProduto,
        MonitorDispositivos monitorDispositivos,
        NavigationController navigationController)
    {
        Bus = bus;
        this.messageDialog = messageDialog;
        ModeloAplicacaoControladorFertilMotorHidraulico = modeloAplicacaoControladorFertilMotorHidraulico;
        SynchronizationContext = synchronizationContext;
        this.apresentacaoQuantidadeDeProduto = apresentacaoQuantidadeDeProduto;
        this.navigationController = navigationController;
        this.monitorDispositivos = monitorDispositivos;
        // Starts on the first dose, matching the first-dose error sensor given to the monitor
        // below.
        EnumDoseProduto1 = EnumDoseFertil.Dose1;
        ComandoAlterarStatus = new SynchronizedCommand(TaskAlterarStatus);
        MonitorDispositivos = monitorDispositivos;
        ComandoAbastecer = new SynchronizedCommand(FuncaoAbastecer);
        // A base colour plus two value thresholds, 5 and 10, each with its own colour; this one
        // instance is handed to the monitor and to each device added later.
        legendaStrategy = new LegendaCustomColorCustomValuesStrategy(
            new Color(150, 117, 206, 39),
            [ (5f, new Color(150, 255, 193, 64)),
                (10f, new Color(150, 226, 6, 19))]
            );
        // The monitor and each device item handled in
        // OnDispositivosTrabalhandoPorAplicacao_ColecaoMudada receive the same sensor and legend,
        // so their colours follow one scale.
        monitorDispositivos.IdentidadeSensor = FabricaIdentidadeSensorFertil.ErroDaDoseUm;
        monitorDispositivos.Legenda =
            legendaStrategy;
    }

    private bool _perspectiveMode;
    /// <summary>
    /// Both mode flags have private setters and raise PropertyChanged only on a real change, so the
    /// view reacts to transitions and not to repeated assignments.
    /// </summary>
    public bool PerspectiveMode
    {
        get => _perspectiveMode;
        private set
        {
            if (_perspectiveMode == value) return;
            _perspectiveMode = value;
            OnPropertyChanged();
        }   
    }
    
    private bool _navigationMode;
    public bool NavigationMode
    {
        get => _navigationMode ;
        private set
        {
            if (_navigationMode  == value) return;
            _navigationMode  = value;
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// Função para alterar o estado da câmera para <see cref="MovementModes.Perspective"/>.
    /// </summary>
    /// <param name="perspectiveMode">Se <paramref name="perspectiveMode"/> for falso, alterar para <see cref="MovementModes.Navigation"/>.</param>
    public void SetPerspectiveMode(bool perspectiveMode)
    {
        // Navigation is switched on before perspective, so perspective is never reported while
        // navigation is off; switching perspective off leaves NavigationMode as it was.
        if (perspectiveMode)
        {
            NavigationMode = true;
            PerspectiveMode = true;
        }
        else
        {
            PerspectiveMode = false;
        }
    }

    /// <summary>
    /// Função para alterar o estado da câmera para <see cref="MovementModes.Navigation"/>.
    /// </summary>
    public void SetNavigationMode(bool navigationMode)
    {
        // While perspective is on, navigation requests are ignored, keeping NavigationMode true as
        // SetPerspectiveMode set it.
        if (PerspectiveMode) return;
        NavigationMode = navigationMode;
    }

    public void CenterVehicleOnScreen()
    {
        // The setters skip equal values, so each flag is set false and then true to force fresh
        // change notifications even when it is already true, making the view re-centre.
        // Perspective is dropped before navigation and restored after it, the same order
        // SetPerspectiveMode uses. If NavigationMode is already false, the first assignment does
        // nothing and only the switch to true notifies.
        if (PerspectiveMode)
        {
            PerspectiveMode = false;
            NavigationMode = false;
            NavigationMode = true;
            PerspectiveMode = true;
        }
        else
        {
            NavigationMode = false;
            NavigationMode = true;
        }
    }

    private ICommand _comandoAbastecer;
    public ICommand ComandoAbastecer
    {
        get => _comandoAbastecer;
        set
        {
            if (Equals(_comandoAbastecer, value)) return;
            _comandoAbastecer = value;
            OnPropertyChanged();
        }
    }

    public ICommand ComandoAlterarStatus { get; }

    private InformacaoShapePoligono _informacaoShapePoligono;
    public InformacaoShapePoligono InformacaoShapePoligono
    {
        get => _informacaoShapePoligono;
        private set
        {
            if (Equals(_informacaoShapePoligono, value)) return;
            _informacaoShapePoligono = value;
            OnPropertyChanged();
        }
    }
    
    /// <summary>
    /// Detaches the handler attached in OnRunStarting; without this the monitor's collection would
    /// keep referencing this model and keep restyling items after the screen ends.
    /// </summary>
    protected override Task OnRunFinishing()
    {
        monitorDispositivos.MonitorDispositivosTrabalhandoPorAplicacao.DispositivosTrabalhandoPorAplicacao.CollectionChanged -= OnDispositivosTrabalhandoPorAplicacao_ColecaoMudada;
        return Task.CompletedTask;
    }

    /// <summary>
    /// Attaching here means only devices added or replaced while the screen runs are styled; items
    /// already in the list are left as they are.
    /// </summary>
    protected override Task OnRunStarting(Void input)
    {
        monitorDispositivos.MonitorDispositivosTrabalhandoPorAplicacao.DispositivosTrabalhandoPorAplicacao.CollectionChanged += OnDispositivosTrabalhandoPorAplicacao_ColecaoMudada;
        return Task.CompletedTask;
    }
    
    /// <summary>
    /// Gives each newly added continuous-telemetry collection the fixed continuous legend. When the
    /// sender is non-null and empty, nothing happens; a null sender skips the cast and the Add
    /// branch still runs. Actions other than Add are ignored.
    /// </summary>
    private void ColecaoDeColecaoTelemetriaContinuaOnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
        if (sender != null && ((ObservableCollection<ColecaoTelemetriaContinua>)sender).Count == 0)
        {
        }
        else
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    if (e.NewItems != null)
                        foreach (ColecaoTelemetriaContinua item in e.NewItems)
                        {
                            item.Legenda = legendaTelemetriaContinua;
                        }
                    break;
            }
        }
    }
    
    private void OnDispositivosTrabalhandoPorAplicacao_ColecaoMudada(object sender, NotifyCollectionChangedEventArgs e)
    {
        // Remove and Reset carry no new items, so they stop here before the switch.
        if (e.NewItems == null) return;
        switch (e.Action)
        {
            case NotifyCollectionChangedAction.Add:
            case NotifyCollectionChangedAction.Replace:
                // Each new or replacing device gets section legends, the shared strategy and the
                // first-dose error sensor, matching what the constructor set on the monitor.
                foreach (Solribex.Maquina.Cadastro.DominioCapacidade.Mensagens.ModuloBase.DispositivosTrabalhandoPorAplicacao
                             .DispositivoTrabalhandoPorAplicacao item in e.NewItems)
                {
                    item.ColecaoTelemetriaContinua.LegendaSecao = true;
                    item.ColecaoTelemetriaContinua.Legenda = 
                        legendaStrategy;
                    item.ColecaoTelemetriaContinua.IdentidadeSensor = FabricaIdentidadeSensorFertil.ErroDaDoseUm;
                }
                break;
        }
    }
    
    
    /// <summary>
    /// Same flow as the continuous handler, but assigns the summarised legend to each added item.
    /// </summary>
    private void ColecaoDeColecaoTelemetriaContinuaResumidaOnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
        if (sender != null && ((ObservableCollection<ColecaoTelemetriaContinuaResumida>)sender).Count == 0)
        {
        }
        else
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    if (e.NewItems != null)
                        foreach (ColecaoTelemetriaContinuaResumida item in e.NewItems)
                        {
                            item.Legenda = legendaTelemetriaContinuaResumida;
                        }
                    break;
            }
        }
    }
    
    /// <summary>
    /// Pushes the presenter received in the constructor, so every refill opens that same instance.
    /// </summary>
    private async Task FuncaoAbastecer() => await navigationController
        .PushAsync(apresentacaoQuantidadeDeProduto).WithSync();

    /// <summary>
    /// Returns the configured value for the selected dose, or 0 when that dose is unset or the enum
    /// value is outside Dose1 to Dose3; for example, Dose2 with Parametros.Dose2 null gives 0.
    /// </summary>
    private float DoseAtual() =>
            EnumDoseProduto1 switch
            {
                EnumDoseFertil.Dose1 => ModeloAplicacaoControladorFertilMotorHidraulico.Parametros.Dose1 ?? 0,
                EnumDoseFertil.Dose2 => ModeloAplicacaoControladorFertilMotorHidraulico.Parametros.Dose2 ?? 0,
                EnumDoseFertil.Dose3 => ModeloAplicacaoControladorFertilMotorHidraulico.Parametros.Dose3 ?? 0,
                _ => 0
            };
}
