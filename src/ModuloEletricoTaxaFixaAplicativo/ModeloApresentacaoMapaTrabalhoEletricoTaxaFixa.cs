/*
 * Gives every device that joins a device monitor's per-application working-device collection a
 * fixed colour legend, so its alarm and telemetry collections are drawn with the same colours on
 * the work map. The monitor comes in through SetMonitorDispositivos. That method moves the
 * collection-changed subscription from the old monitor to the new one. The handler then sets the
 * legends on each added or replacing device. Run start and finish do nothing.
 */
namespace Solribex.Maquina.Controladores.ModeloApresentacao.Aplicativos.Fertil.ModuloEletricoTaxaFixaAplicativo;

using System;

using System.Collections.Specialized;
using System.Diagnostics;
using System.Threading.Tasks;
using Solribex.Maquina.Cadastro.DominioCapacidade.Mensagens.ModuloBase.DispositivosTrabalhandoPorAplicacao;
using Solribex.Maquina.Cadastro.DominioControlador.Mensagens;
using Solribex.Maquina.Controladores.Mensagens.DispositivosTrabalhandoPorAplicacao;
using Solribex.Maquina.Controladores.ModeloAplicacao.Fertil.ModeloAplicacaoControlador;
using Solribex.Mathematics.Model.Drawing;
using Solribex.Mathematics.Model.Legends;
using Solribex.Presentation.View.UseCase;
using Void = Solribex.Void;

public class ModeloApresentacaoMapaTrabalhoEletricoTaxaFixa : PresentationModelBase<Void, Void>
{
  /// <summary>
  /// Each telemetry kind gets one legend instance per presentation model, and all devices it
  /// handles share it. The pontual and intermitente summaries reuse their full legends. The
  /// continuous kind has its own summary legend, whose paint colour differs from the full one only
  /// in its first component.
  /// </summary>
  private LegendWithPaint legendaTelemetriaApontamentoAlarme = new LegendaFixa(Colors.Red, new Paint(1f, Colors.Red, true));
  private LegendWithPaint legendaTelemetriaPontual = new LegendaFixa(Colors.Blue, new Paint(1f, Colors.Blue, true));
  private LegendWithPaint legendaTelemetriaIntermitente = new LegendaFixa(Colors.Yellow, new Paint(1f, Colors.Yellow, true));
  private LegendWithPaint legendaTelemetriaContinuaResumida = new LegendaFixa(new Color(150, 118, 253, 158), new Paint(0f, new Color(0, 118, 253, 158), true));
  private LegendWithPaint legendaTelemetriaContinua = new LegendaFixa(new Color(150, 118, 253, 158), new Paint(0f, new Color(150, 118, 253, 158), true));

  public ModeloApresentacaoMapaTrabalhoEletricoTaxaFixa(ModeloAplicacaoControladorFertilMotorEletricoTaxaFixa modeloAplicacaoControladorFertilMotorEletricoTaxaFixa)
  {
    ModeloAplicacaoControladorFertilMotorEletricoTaxaFixa = modeloAplicacaoControladorFertilMotorEletricoTaxaFixa;
  }

  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  private MonitorDispositivos monitorDispositivos;
  public MonitorDispositivos MonitorDispositivos
  {
    get => monitorDispositivos;
    set
    {
      // The equality check skips both the write and the PropertyChanged notification when the same
      // monitor is set again.
      if (Equals(monitorDispositivos, value))
        return;
      monitorDispositivos = value;
      OnPropertyChanged("MonitorDispositivos");
    }
  }

  public ModeloAplicacaoControladorFertilMotorEletricoTaxaFixa ModeloAplicacaoControladorFertilMotorEletricoTaxaFixa { get; }

  public void SetMonitorDispositivos(MonitorDispositivos monitor)
  {
    // The old monitor's collection is unsubscribed before the swap. Without this, it would keep
    // calling the handler and retagging devices after the switch.
    if (this.MonitorDispositivos != null)
      this.MonitorDispositivos.MonitorDispositivosTrabalhandoPorAplicacao.DispositivosTrabalhandoPorAplicacao.CollectionChanged -= new NotifyCollectionChangedEventHandler(this.OnDispositivosTrabalhandoPorAplicacao_CollectionMudou);
    this.MonitorDispositivos = monitor;
    // Passing null only detaches the handler and makes no new subscription.
    if (this.MonitorDispositivos == null)
      return;
    // Removing before adding keeps at most one subscription of this handler on the collection,
    // even if the handler was already attached.
    this.MonitorDispositivos.MonitorDispositivosTrabalhandoPorAplicacao.DispositivosTrabalhandoPorAplicacao.CollectionChanged -= new NotifyCollectionChangedEventHandler(this.OnDispositivosTrabalhandoPorAplicacao_CollectionMudou);
    this.MonitorDispositivos.MonitorDispositivosTrabalhandoPorAplicacao.DispositivosTrabalhandoPorAplicacao.CollectionChanged += new NotifyCollectionChangedEventHandler(this.OnDispositivosTrabalhandoPorAplicacao_CollectionMudou);
  }

  protected override Task OnRunFinishing() => Task.CompletedTask;

  protected override Task OnRunStarting(Void input) => Task.CompletedTask;

  private void OnDispositivosTrabalhandoPorAplicacao_CollectionMudou(object sender, NotifyCollectionChangedEventArgs e)
  {
    // Remove and Reset events carry no new items, so they stop here. Nothing is undone on removed
    // devices.
    if (e.NewItems == null)
      return;
    switch (e.Action)
    {
      case NotifyCollectionChangedAction.Add:
      // Replace is handled like Add, so a device swapped into a slot also receives the legends.
      case NotifyCollectionChangedAction.Replace:
        foreach (DispositivoTrabalhandoPorAplicacao dispositivo in e.NewItems)
        {
          dispositivo.ColecaoApontamentoAlarme.Legenda = this.legendaTelemetriaApontamentoAlarme;
          dispositivo.ColecaoTelemetriaPontual.Legenda = this.legendaTelemetriaPontual;
          dispositivo.ColecaoTelemetriaPontualResumida.Legenda = this.legendaTelemetriaPontual;
          dispositivo.ColecaoTelemetriaIntermitente.Legenda = this.legendaTelemetriaIntermitente;
          dispositivo.ColecaoTelemetriaIntermitenteResumida.Legenda = this.legendaTelemetriaIntermitente;
          dispositivo.ColecaoTelemetriaContinua.Legenda = this.legendaTelemetriaContinua;
          dispositivo.ColecaoTelemetriaContinuaResumida.Legenda = this.legendaTelemetriaContinuaResumida;
        }
        break;
      case NotifyCollectionChangedAction.Remove:
      case NotifyCollectionChangedAction.Move:
      case NotifyCollectionChangedAction.Reset:
        break;
    }
  }
}
