/*
 * Gives each device's telemetry and alarm-mark collections a fixed colour legend when the device
 * shows up in the monitor's working-devices collection. The handler is attached in OnRunStarting
 * and detached in OnRunFinishing, so only devices added or replaced while the presentation runs
 * are styled. Devices already present at start keep the legends they had. The legend objects are
 * created once per instance and shared by every device that is styled.
 */
using System.Collections.Specialized;
using Solribex.Maquina.Cadastro.DominioCapacidade.Mensagens.ModuloBase.DispositivosTrabalhandoPorAplicacao;
using Solribex.Maquina.Controladores.ModeloAplicacao.Fertil.ModeloAplicacaoControlador;
using Solribex.Maquina.Controladores.Mensagens.DispositivosTrabalhandoPorAplicacao;
using Solribex.Mathematics.Model.Drawing;
using Solribex.Mathematics.Model.Drawing.Paints;
using Solribex.Mathematics.Model.Legends;
using Solribex.Presentation.View;
using Solribex.Presentation.View.UseCase;

namespace Solribex.Maquina.Controladores.ModeloApresentacao.Aplicativos.Fertil.ModuloEletricoAplicativo;

public class ModeloApresentacaoMapaTrabalhoEletrico : PresentationModelBase<Void, Void>
{
	private LegendWithPaint legendaTelemetriaApontamentoAlarme = new LegendaFixa(Colors.Red, new Paint(1f, Colors.Red));

	private LegendWithPaint legendaTelemetriaPontual = new LegendaFixa(Colors.Blue, new Paint(1f, Colors.Blue));

	private LegendWithPaint legendaTelemetriaIntermitente = new LegendaFixa(Colors.Yellow, new Paint(1f, Colors.Yellow));

	/// <summary>
	/// The summarized continuous legend differs from the full one only in its paint colour, whose
	/// first component is 0 instead of 150.
	/// </summary>
	private LegendWithPaint legendaTelemetriaContinuaResumida = new LegendaFixa(new Color(150, 118, 253, 158), new Paint(0f, new Color(0, 118, 253, 158)));

	private LegendWithPaint legendaTelemetriaContinua = new LegendaFixa(new Color(150, 118, 253, 158), new Paint(0f, new Color(150, 118, 253, 158)));

	public ModeloAplicacaoControladorFertilMotorEletrico ModeloAplicacaoControladorFertilMotorEletrico { get; }

	public MonitorDispositivos MonitorDispositivos { get; }

	public ModeloApresentacaoMapaTrabalhoEletrico(ModeloAplicacaoControladorFertilMotorEletrico modeloAplicacaoControladorFertilMotorEletrico, MonitorDispositivos monitor)
	{
		ModeloAplicacaoControladorFertilMotorEletrico = modeloAplicacaoControladorFertilMotorEletrico;
		MonitorDispositivos = monitor;
	}

	protected override Task OnRunFinishing()
	{
		// Detaches the same handler attached in OnRunStarting, so a finished presentation stops
		// styling new devices.
		MonitorDispositivos.MonitorDispositivosTrabalhandoPorAplicacao.DispositivosTrabalhandoPorAplicacao.CollectionChanged -= OnDispositivosTrabalhandoPorAplicacao_CollectionChanged;
		return Task.CompletedTask;
	}

	protected override Task OnRunStarting(Void input)
	{
		MonitorDispositivos.MonitorDispositivosTrabalhandoPorAplicacao.DispositivosTrabalhandoPorAplicacao.CollectionChanged += OnDispositivosTrabalhandoPorAplicacao_CollectionChanged;
		return Task.CompletedTask;
	}

	private void OnDispositivosTrabalhandoPorAplicacao_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
	{
		// Remove and Reset supply no new items, so they end here. This keeps the loop below from
		// iterating over null.
		if (e.NewItems == null)
		{
			return;
		}
		switch (e.Action)
		{
		case NotifyCollectionChangedAction.Add:
		case NotifyCollectionChangedAction.Replace:
			{
				foreach (DispositivoTrabalhandoPorAplicacao newItem in e.NewItems)
				{
					// The same legend instance goes to every device. For point and intermittent
					// telemetry, the full and summarized collections also share one legend.
					newItem.ColecaoApontamentoAlarme.Legenda = legendaTelemetriaApontamentoAlarme;
					newItem.ColecaoTelemetriaPontual.Legenda = legendaTelemetriaPontual;
					newItem.ColecaoTelemetriaPontualResumida.Legenda = legendaTelemetriaPontual;
					newItem.ColecaoTelemetriaIntermitente.Legenda = legendaTelemetriaIntermitente;
					newItem.ColecaoTelemetriaIntermitenteResumida.Legenda = legendaTelemetriaIntermitente;
					newItem.ColecaoTelemetriaContinua.Legenda = legendaTelemetriaContinua;
					newItem.ColecaoTelemetriaContinuaResumida.Legenda = legendaTelemetriaContinuaResumida;
				}
				break;
			}
		// Devices that leave or move keep their legends, and none are assigned.
		case NotifyCollectionChangedAction.Remove:
		case NotifyCollectionChangedAction.Move:
		case NotifyCollectionChangedAction.Reset:
			break;
		}
	}
}
