/*
 * Presentation model for a map screen that shows and saves polygon shapes tied to the
 * work-per-application record the controller session points to. CarregarShapeAoInicializar reads
 * that record over the Bus, asks for its planning polygons, colours them by the range of Coluna1
 * and publishes them through ImportedPolygonos. CarregandoShape goes the other way: it serializes
 * the polygons in ShapeMap, fetches or initializes the same record, rebuilds it with the
 * serialized data as its planning information and sends an alteration message. ComandoAbastecer
 * navigates to the product quantity presenter.
 */
namespace Solribex.Maquina.Controladores.ModeloApresentacao.Aplicativos.Fertil.ModuloEletricoAplicativo;

using Solribex.Framework.Aplicacao.Messaging;
using Solribex.Maquina.Cadastro.DominioCapacidade.Mensagens.ModuloBase.Trabalhos;
using Solribex.Maquina.Cadastro.DominioCapacidade.Mensagens.ModuloBase.Trabalhos.Dados;
using Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloBase.TrabalhosPorAplicacao;
using Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloFertil.Alarmes;
using Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloFertil.Indicadores;
using Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloFertil.Sensores;
using Solribex.Maquina.Controladores.ModeloAplicacao.Fertil.ModeloAplicacaoControlador;
using Solribex.Maquina.Controladores.Mensagens.DispositivosTrabalhandoPorAplicacao;
using Solribex.Maquina.Mensagens.ModuloCapacidade.TrabalhosPorAplicacao;
using Solribex.Maquina.Mensagens.ModuloCapacidade.TrabalhosPorAplicacao.AlterarTrabalhoPorAplicacaoAgregados;
using Solribex.Maquina.Mensagens.ModuloCapacidade.TrabalhosPorAplicacao.Dados;
using Solribex.Mathematics.Model.Drawing;
using Solribex.Mathematics.Model.GeoMapping;
using Solribex.Mathematics.Model.Legends;
using Solribex.Maquina.Controladores.ModeloApresentacao.Aplicativos.Fertil.Utils;
using Solribex.Presentation.View;
using Solribex.Presentation.View.UseCase;
using System.Collections.ObjectModel;
using System.Windows.Input;

/// <summary>
/// Represent the Presentation Model for the current use case.
/// </summary>
public class ModeloApresentacaoNavegacaoEletrico : PresentationModelBase<Void, Void>
{
    private readonly MessageDialog messageDialog;
    private readonly NavigationController navigationController;
    private readonly PresenterBase<ModeloApresentacaoQuantidadeDeProdutoEletrico, Void, Void> apresentacaoQuantidadeDeProduto;
    private ShapeMap _shapeMap;
    private ICommand _comandoAbastecer;
    private InformacaoShapePoligono _informacaoShapePoligono;
    /// <summary>
    /// Starts at 1000 and is replaced by the polygon count of each newly imported shape, so the
    /// bound value follows the current data.
    /// </summary>
    private int quantidadeMaximaGeometriasKdTree = 1000;
    /// <summary>
    /// Only ever incremented, once per newly imported shape, so each import is a distinct value and
    /// raises a change notification.
    /// </summary>
    private int forceVistaAerea;

    /// <summary>
    /// Holds one shape at a time as used here: it is cleared before every add, and its last entry
    /// is compared to skip reloading the same shape.
    /// </summary>
    public ObservableCollection<InformacaoShapePoligono> ImportedPolygonos { get; } = [];

    public ModeloApresentacaoNavegacaoEletrico(
        Bus bus,
        MessageDialog messageDialog,
        ModeloAplicacaoControladorFertilMotorEletrico modeloAplicacaoControladorFertilMotorEletrico,
        SynchronizationContext synchronizationContext,
        PresenterBase<ModeloApresentacaoQuantidadeDeProdutoEletrico, Void, Void> apresentacaoQuantidadeDeProduto,
        NavigationController navigationController,
        MonitorDispositivos monitorDispositivos)
    {
        Bus = bus;
        this.messageDialog = messageDialog;
        ModeloAplicacaoControladorFertilMotorEletrico = modeloAplicacaoControladorFertilMotorEletrico;
        SynchronizationContext = synchronizationContext;
        this.apresentacaoQuantidadeDeProduto = apresentacaoQuantidadeDeProduto;
        this.navigationController = navigationController;
        ShapeMap = new ShapeMap();
        // The command runs FuncaoAbastecer through SynchronizedCommand with higher priority, so
        // the navigation goes through the synchronization behaviour instead of being called
        // directly.
        ComandoAbastecer = new SynchronizedCommand(FuncaoAbastecer, SynchronizationBehavior.WithHigherPriority);
        MonitorDispositivos = monitorDispositivos;
    }

    public Bus Bus { get; }

    public CancellationToken CancellationToken { get; }

    public ShapeMap ShapeMap
    {
        get => _shapeMap;
        set
        {
            // Assigning an equal map returns early, so no PropertyChanged is raised and bound
            // views are not redrawn needlessly.
            if (Equals(_shapeMap, value))
            {
                return;
            }
            _shapeMap = value;
            OnPropertyChanged();
        }
    }
    public ModeloAplicacaoControladorFertilMotorEletrico ModeloAplicacaoControladorFertilMotorEletrico { get; }
    public MonitorDispositivos MonitorDispositivos { get; }
    public SynchronizationContext SynchronizationContext { get; }

    /// <summary>
    /// Gets or sets the command <see cref="ComandoAbastecer"/>.
    /// </summary>
    public ICommand ComandoAbastecer
    {
        get => _comandoAbastecer;
        set
        {
            if (Equals(_comandoAbastecer, value))
            {
                return;
            }
            _comandoAbastecer = value;
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// Exposes the controller model's own command, so both views share one status-change command.
    /// </summary>
    public ICommand ComandoAlterarStatus => ModeloAplicacaoControladorFertilMotorEletrico.ComandoAlterarStatus;
    public InformacaoShapePoligono InformacaoShapePoligono
    {
        get => _informacaoShapePoligono;
        private set
        {
            if (Equals(_informacaoShapePoligono, value))
            {
                return;
            }
            _informacaoShapePoligono = value;
            OnPropertyChanged();
        }
    }
    public int QuantidadeMaximaGeometriasKdTree
    {
        get => quantidadeMaximaGeometriasKdTree;
        set
        {
            if (quantidadeMaximaGeometriasKdTree == value)
            {
                return;
            }
            quantidadeMaximaGeometriasKdTree = value;
            OnPropertyChanged();
        }
    }

    public int ForceVistaAerea
    {
        get => forceVistaAerea;
        set
        {
            if (forceVistaAerea == value)
            {
                return;
            }
            forceVistaAerea = value;
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// Loads the pointed work record with Obter, which does not create one. It then requests the
    /// planning polygons and imports them only if they differ from the last imported shape.
    /// </summary>
    public async Task CarregarShapeAoInicializar()
    {
        var consultaTrabalhoPorAplicacao = await RepositorioTrabalhoPorAplicacao.Obter<MetasSensorFertil, MetasAlarmeFertil, MetasIndicadorFertil>(
            Bus,
            ModeloAplicacaoControladorFertilMotorEletrico.Controlador.Identidade.IdentidadeDispositivo,
            ModeloAplicacaoControladorFertilMotorEletrico.Controlador.ConfiguracaoControlador.SessaoDeTrabalho.IdentidadeTrabalhoPorAplicacaoApontado).WithSync();

        // When the record cannot be read, the warnings are shown as an error dialog and the method
        // stops, leaving InformacaoShapePoligono and ImportedPolygonos untouched.
        if (!consultaTrabalhoPorAplicacao.TryGetValue(out var trabalhoPorAplicacao, out var avisosTrabalhoPorAplicacao))
        {
            await messageDialog.ShowAsync(avisosTrabalhoPorAplicacao.ToString(), "ERRO", EventLevel.Error).WithSync();
            return;
        }

        var consultaTrabalho = new ObterInformacaoTrabalho<InformacaoShapePoligono>(
            ModeloAplicacaoControladorFertilMotorEletrico.Controlador.Identidade.IdentidadeDispositivo,
            trabalhoPorAplicacao.InformacaoPlanejamento);
        var resultadoTrabalho = await Bus.Send(consultaTrabalho).WithSync();

        if (resultadoTrabalho.TryGetValue(out var informacaoShapePoligono, out var avisosTrabalho))
        {
            InformacaoShapePoligono = informacaoShapePoligono;
            if (InformacaoShapePoligono is not null)
            {
                // Marks the received shape visible before it is compared and imported.
                InformacaoShapePoligono.Visivel = true;
            }
        }
        else
        {
            // A failed polygon query clears the current shape, which then makes the next check
            // return without touching ImportedPolygonos.
            InformacaoShapePoligono = null;
        }

        // Stops when there is nothing to show or when the shape equals the last imported one, so
        // repeated calls do not rebuild the legend or bump ForceVistaAerea again.
        if (InformacaoShapePoligono is null || (ImportedPolygonos.Count > 0 && ImportedPolygonos[^1].Equals(InformacaoShapePoligono)))
        {
            return;
        }
        // The collection is emptied before the count check below, so a shape with no polygons
        // still clears the previous import.
        ImportedPolygonos.Clear();

        // Max and Min throw on an empty sequence, so the legend is built only when there is at
        // least one polygon.
        if (InformacaoShapePoligono is not null && InformacaoShapePoligono.Poligonos.Count > 0)
        {
            var max = InformacaoShapePoligono.Poligonos.Max(x => x.Coluna1);
            var min = InformacaoShapePoligono.Poligonos.Min(x => x.Coluna1);

            // Six colours are spread from the lowest to the highest Coluna1. If every value is
            // equal, for example min = max = 5, the upper bound becomes 6 so the legend range is
            // never zero wide.
            var legendaCustomStrategy =
                new LegendaCustomColorStrategy([
                    new Color(117, 206, 39),
                    new Color(59, 91, 16),
                    new Color(255, 193, 64),
                    new Color(255, 164, 1),
                    new Color(246, 114, 0),
                    new Color(226, 6, 19),
                ], min, max > min ? max : min + 1, 1, new Paint(0, Colors.Transparent, adaptiveColor: true));
            InformacaoShapePoligono.Legenda = legendaCustomStrategy;
            // The KdTree limit is set to the exact polygon count, for example 250 polygons give
            // 250.
            QuantidadeMaximaGeometriasKdTree = InformacaoShapePoligono.Poligonos.Count;
            ImportedPolygonos.Add(InformacaoShapePoligono);
            // The increment is the signal, through PropertyChanged, that a new shape has been
            // imported.
            ForceVistaAerea++;
        }
    }

    /// <summary>
    /// Saves the polygons currently in ShapeMap as the planning of the pointed work record. It
    /// returns silently when there is no controller or no map.
    /// </summary>
    public async Task CarregandoShape()
    {
        if (ModeloAplicacaoControladorFertilMotorEletrico.Controlador == null)
            return;

        if (ShapeMap == null)
            return;

        var listOfPolygons = ShapeMap.ToInformacaoShapePoligono();

        var consulta = new ObterInformacaoSerializada<InformacaoShapePoligono>(ModeloAplicacaoControladorFertilMotorEletrico.Controlador.Identidade.IdentidadeDispositivo, listOfPolygons);
        // If serialization fails, the method ends with no dialog and no change sent.
        var resultado = await Bus.Send(consulta, CancellationToken).WithSync();

        if (resultado.TryGetValue(out var informacaoSerializada, out var avisosInformacaoSerializada))
        {
            // ObterOuInicializar is used here instead of Obter, so saving works even when no
            // record exists yet.
            var consultaTrabalhoPorAplicacao = await RepositorioTrabalhoPorAplicacao.ObterOuInicializar<MetasSensorFertil, MetasAlarmeFertil, MetasIndicadorFertil>(
                Bus,
                ModeloAplicacaoControladorFertilMotorEletrico.Controlador.Identidade.IdentidadeDispositivo,
                ModeloAplicacaoControladorFertilMotorEletrico.Controlador.ConfiguracaoControlador.SessaoDeTrabalho.IdentidadeTrabalhoPorAplicacaoApontado,
                CancellationToken).WithSync();

            if (!consultaTrabalhoPorAplicacao.TryGetValue(out var trabalhoPorAplicacao, out var avisosTrabalhoPorAplicacao))
            {
                await messageDialog.ShowAsync(avisosTrabalhoPorAplicacao.ToString(), "ERRO", EventLevel.Error).WithSync();
                return;
            }

            // Builds a new record instead of editing the old one. Identity and execution info are
            // cloned, dates, goals and summaries are carried over, the client comes from the
            // device session and the serialized polygons become the planning information.
            trabalhoPorAplicacao = new TrabalhoPorAplicacao<MetasSensorFertil, MetasAlarmeFertil, MetasIndicadorFertil>(
                trabalhoPorAplicacao.Identidade.Clone(),
                ModeloAplicacaoControladorFertilMotorEletrico.SessaoDoDispositivo.Configuracao.IdentidadeCliente,
                informacaoSerializada,
                trabalhoPorAplicacao.InformacaoExecucao.Clone(),
                trabalhoPorAplicacao.DataInicio,
                trabalhoPorAplicacao.DataFim,
                trabalhoPorAplicacao.MetaSensor,
                trabalhoPorAplicacao.MetaAlarme,
                trabalhoPorAplicacao.MetaIndicador,
                trabalhoPorAplicacao.ResumoSensor,
                trabalhoPorAplicacao.ResumoAlarme,
                trabalhoPorAplicacao.ResumoIndicador);

            // The alteration is addressed to the device taken from the work identity and sends the
            // record produced by CriarTrabalhoPorAplicacao.
            var avisosAlteracao = await Bus.Send(new AlterarTrabalhoPorAplicacao(trabalhoPorAplicacao.Identidade.IdentidadeTrabalho.IdentidadeDispositivo,
                trabalhoPorAplicacao.CriarTrabalhoPorAplicacao()), CancellationToken).WithSync();
        }
    }

    /// <summary>
    /// Executes the termination logic for the current use case.
    /// </summary>
    /// <returns>A task that represents the asynchronous operation.</returns>
    protected override Task OnRunFinishing()
    {
        // No state is released or saved when the use case finishes.
        return Task.CompletedTask;
    }

    /// <summary>
    /// Executes the logic when the current use case starts.
    /// </summary>
    /// <returns>A task that represents the asynchronous operation.</returns>
    protected override Task OnRunStarting(Void input)
    {
        // Nothing is loaded at start; the shape is loaded only when CarregarShapeAoInicializar is
        // called.
        return Task.CompletedTask;
    }

    private async Task FuncaoAbastecer()
    {
        // Pushes the presenter instance received in the constructor, so every refuel navigation
        // reuses the same one.
        await navigationController.PushAsync(apresentacaoQuantidadeDeProduto).WithSync();
    }
}
