/*
 * Presentation model behind a GPS settings screen: it lets the user pick an antenna type, a serial
 * port and a baud rate, loads the stored values for the session's device, and saves them. When the
 * run starts, InicializarValores fills the port list and then loads the stored parameters,
 * applying them on the synchronization context. The save command runs TaskAlterarSensorPreciso.
 * That method asks for confirmation, writes the parameters through the repository and reselects
 * the sensor type. It then finishes the controller and ends the process. Bound properties raise
 * PropertyChanged only when the new value differs from the old one.
 */
namespace Solribex.Maquina.Controladores.ModeloApresentacao.Aplicativos.Fertil.ModuloEletricoAplicativo;

using Solribex;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Solribex.Framework.Aplicacao.Messaging;
using Solribex.Framework.Infraestrutura.Native;
using Solribex.Maquina.Cadastro.DominioCapacidade.Mensagens.ModuloBase.DispositivosAplicativo;
using Solribex.Maquina.Cadastro.DominioCapacidade.Mensagens.ModuloSpreader.Aplicativos;
using Solribex.Maquina.Cadastro.DominioCapacidade.Mensagens.ModuloSpreader.DispositivoAplicativos;
using Solribex.Maquina.Controladores.Mensagens;
using Solribex.Maquina.Controladores.Mensagens.DispositivosTrabalhandoPorAplicacao;
using Solribex.Maquina.Controladores.ModeloAplicacao.Fertil.ModeloAplicacaoControlador;
using Solribex.Maquina.Controladores.Mensagens.Fertil.Telas;
using Solribex.Maquina.Controladores.ModeloApresentacao.Aplicativos.Fertil.InicializacaoDados;
using Solribex.Maquina.Embarcado.Componentes.Mensagens.ModuloBasico.SensoresPosicao.Dados;
using Solribex.Maquina.Mensagens.ModuloCapacidade.DispositivosAplicativo;
using Solribex.Presentation.View;
using Solribex.Presentation.View.UseCase;
using Solribex.Threading;
using Void = Solribex.Void;

public class ModeloApresentacaoConfiguracoesGpsEletrico : PresentationModelBase<Void, Void>
{
	/// <summary>
	/// Backing fields for the bound properties. Each setter returns early on an equal value, so
	/// rebinding the same value triggers no notification.
	/// </summary>
	private TipoSensorPosicao tipoAntenaSelecionado;
	private ObservableCollection<string> listaPortasSeriais;
	private string portaSerialSelecionada;
	private uint baudrate;
	private MonitorDispositivos monitorDispositivos;
	private DispositivoAplicativo<ParametrosAplicativoSpreader> dispositivoAplicativo;
	private ICommand comandoSalvar;

	public SelecaoTipoSensorPosicao SelecaoTipoSensorPosicao { get; }

	public IReadOnlyCollection<TipoSensorPosicao> ListaTipoAntena { get; }

	public TipoSensorPosicao TipoAntenaSelecionado
	{
		get
		{
			return tipoAntenaSelecionado;
		}
		set
		{
			if (tipoAntenaSelecionado == value)
			{
				return;
			}

			tipoAntenaSelecionado = value;
			OnPropertyChanged(nameof(TipoAntenaSelecionado));
		}
	}

	public ObservableCollection<string> ListaPortasSeriais
	{
		get
		{
			return listaPortasSeriais;
		}
		private set
		{
			// ObservableCollection does not override Equals, so this is a reference check: only a
			// different instance raises a change.
			if (Equals(listaPortasSeriais, value))
			{
				return;
			}

			listaPortasSeriais = value;
			OnPropertyChanged(nameof(ListaPortasSeriais));
		}
	}

	public string PortaSerialSelecionada
	{
		get
		{
			return portaSerialSelecionada;
		}
		set
		{
			// The comparison is ordinal, so "COM1" and "com1" count as different values and raise
			// a notification.
			if (string.Equals(portaSerialSelecionada, value, StringComparison.Ordinal))
			{
				return;
			}

			portaSerialSelecionada = value;
			OnPropertyChanged(nameof(PortaSerialSelecionada));
		}
	}

	/// <summary>
	/// Fixed set of seven rates, 9600 through 230400.
	/// </summary>
	public IReadOnlyCollection<uint> ListaBaundrate { get; }

	public uint BaundrateSelecionado
	{
		get
		{
			return baudrate;
		}
		set
		{
			if (baudrate == value)
			{
				return;
			}

			baudrate = value;
			OnPropertyChanged(nameof(BaundrateSelecionado));
		}
	}

	public MonitorDispositivos MonitorDispositivos
	{
		get
		{
			return monitorDispositivos;
		}
		set
		{
			if (Equals(monitorDispositivos, value))
			{
				return;
			}

			monitorDispositivos = value;
			OnPropertyChanged(nameof(MonitorDispositivos));
		}
	}

	public DispositivoAplicativo<ParametrosAplicativoSpreader> DispositivoAplicativo
	{
		get
		{
			return dispositivoAplicativo;
		}
		set
		{
			if (dispositivoAplicativo == value)
				return;
			dispositivoAplicativo = value;
			OnPropertyChanged(nameof(DispositivoAplicativo));
		}
	}

	public ModeloAplicacaoControladorFertilMotorEletrico ModeloAplicacaoControladorFertilMotorEletrico{ get; }

	public SerialPortFactory SerialPortFactory { get; }

	public Bus Bus { get; }

	public MessageDialog MessageDialog { get; }

	public SynchronizationContext SynchronizationContext { get; }

	public ICommand ComandoSalvar
	{
		get
		{
			return comandoSalvar;
		}
		set
		{
			if (Equals(comandoSalvar, value))
			{
				return;
			}

			comandoSalvar = value;
			OnPropertyChanged(nameof(ComandoSalvar));
		}
	}

	public ModeloApresentacaoConfiguracoesGpsEletrico(Bus bus, MessageDialog messageDialog, SynchronizationContext synchronizationContext, MonitorDispositivos monitorDispositivos, SelecaoTipoSensorPosicao selecaoTipoSensorPosicao, SerialPortFactory serialPortFactory, ModeloAplicacaoControladorFertilMotorEletrico modeloAplicacaoControladorFertilMotorEletrico)
	{
		SerialPortFactory = serialPortFactory;
		Bus = bus;
		MessageDialog = messageDialog;
		SynchronizationContext = synchronizationContext;
		MonitorDispositivos = monitorDispositivos;
		// The save command wraps TaskSalvar, so all save logic lives in TaskAlterarSensorPreciso.
		ComandoSalvar = new SynchronizedCommand(TaskSalvar);

		PortaSerialSelecionada = "cu.usbserial-1410";
		// The list is seeded with one entry so that ListaPortasSeriais[0] exists even before
		// BuscarPortaSeriais replaces the contents.
		ListaPortasSeriais = new ObservableCollection<string>() { PortaSerialSelecionada };
		// Offers every value of the TipoSensorPosicao enum.
		ListaTipoAntena = [.. Enum.GetValues<TipoSensorPosicao>()];
		ModeloAplicacaoControladorFertilMotorEletrico = modeloAplicacaoControladorFertilMotorEletrico;
		DispositivoAplicativo = new DispositivoAplicativo<ParametrosAplicativoSpreader>();
		SelecaoTipoSensorPosicao = selecaoTipoSensorPosicao;
		var vetorBaudrate = new List<uint>() { 9600, 14400, 19200, 38400, 57600, 115200, 230400 };
		ListaBaundrate = vetorBaudrate;
	}

	/// <summary>
	/// OnRunStarting calls this without awaiting it. The port list is filled first, so a null
	/// stored port can fall back to the first real entry.
	/// </summary>
	public async void InicializarValores()
    {
		BuscarPortaSeriais();
        await InicializarDadosConfiguracaoGps().WithSync();
    }

	protected override Task OnRunFinishing()
	{
		return Task.CompletedTask;
	}

	protected async Task InicializarDadosConfiguracaoGps()
	{ 
		var consultaDispAplicativo = await RepositorioDispositivoAplicativoSpreader.ObterOuInicializar(Bus, ModeloAplicacaoControladorFertilMotorEletrico.SessaoDoDispositivo.Identidade.IdentidadeDispositivo, ModeloAplicacaoControladorFertilMotorEletrico.SessaoDoDispositivo.Identidade.IdentidadeDispositivo).WithSync();
		// If no record is returned, the constructor defaults stay in place.
		if (consultaDispAplicativo.TryGetValue(out var dispositivoAplicativo, out var _))
		{
			DispositivoAplicativo = dispositivoAplicativo;
            // Moves onto the UI context before touching the bound properties.
            await ContextSwitcher.SwitchTo(SynchronizationContext);
            // Null stored values fall back to defaults: the first listed port, HughesSt900 and
            // 115200.
            PortaSerialSelecionada = DispositivoAplicativo.Parametros.Porta ?? ListaPortasSeriais[0];
            TipoAntenaSelecionado = DispositivoAplicativo.Parametros.TipoAntena ?? TipoSensorPosicao.HughesSt900;
			BaundrateSelecionado = DispositivoAplicativo.Parametros.Baudrate ?? 115200;
		}
	}

	protected async Task TaskAlterarSensorPreciso()
	{
		// Returns silently when there is no controller or no device record.
		if (ModeloAplicacaoControladorFertilMotorEletrico.Controlador == null || DispositivoAplicativo == null)
			return;

		var retorno = await MessageDialog.ShowQuestionAsync("O App ira Reiniciar").WithSync();

		// Only Cancel or Negative aborts; any other dialog result goes ahead with the save.
		if (retorno is MessageDialogResult.Cancel or MessageDialogResult.Negative)
		{
			return;
		}

		// This first call uses the previously stored antenna (or HughesSt900) with false, before
		// the parameters are overwritten. The second call, after the save, uses the new type with
		// true.
		await SelecaoTipoSensorPosicao.SelecionarTipoSensorPosicao(DispositivoAplicativo, DispositivoAplicativo.Parametros.TipoAntena ?? TipoSensorPosicao.HughesSt900, false).WithSync();

		// Copies the screen selections into the in-memory parameters, which are then persisted.
		DispositivoAplicativo.Parametros.Porta = PortaSerialSelecionada;
		DispositivoAplicativo.Parametros.Baudrate = BaundrateSelecionado;
		DispositivoAplicativo.Parametros.TipoAntena = TipoAntenaSelecionado;

		var alteracao = await RepositorioDispositivoAplicativoSpreader.Alterar(Bus, ModeloAplicacaoControladorFertilMotorEletrico.SessaoDoDispositivo.Identidade.IdentidadeDispositivo, DispositivoAplicativo).WithSync();

        // Any result other than Nenhum stops here. The in-memory parameters keep the new values,
        // but the second sensor selection is skipped.
        if (alteracao != AvisosDispositivoAplicativo.Nenhum)
        {
            await MessageDialog.ShowAsync("Erro ao gravar informaçoes").WithSync();
            return;
        }

		// TipoAntena was just assigned from a non-nullable value, so .Value always has a value
		// here.
		await SelecaoTipoSensorPosicao.SelecionarTipoSensorPosicao(DispositivoAplicativo, DispositivoAplicativo.Parametros.TipoAntena.Value, true).WithSync();
		// Finishes the controller, waits one second, completes this presentation and then
		// terminates the process with exit code 0.
		ModeloAplicacaoControladorFertilMotorEletrico.ComandoFinalizar.Execute(default);
		await Task.Delay(1000).NoSync();
		await Finish(Void.Value).WithSync();
		Environment.Exit(0);
	}

	protected override Task OnRunStarting(Void input)
	{
		InicializarValores();
		return Task.CompletedTask;
	}

	private async Task TaskSalvar()
	{
		await TaskAlterarSensorPreciso().WithSync();
	}

	/// <summary>
	/// Builds the port list off the UI thread, then applies it on the synchronization context. Send
	/// blocks until the update has finished.
	/// </summary>
	private void BuscarPortaSeriais()
	{
		var listaVetor = new List<string>();
		try
		{
			listaVetor.AddRange(SerialPortFactory.GetPortNames());
		}
		catch
		{
			// Used only when GetPortNames throws; the five fixed names replace the factory result.
			var backup = new List<string> { "/dev/cu.usbserial-14410", "COM1", "COM2", "dev/ttyHSL0", "dev/ttyHSL1" };
			listaVetor.AddRange(backup);
		}

		SynchronizationContext.Send(x =>
		{
			ListaPortasSeriais.Clear();
			// The state argument is the listaVetor passed to Send, cast back to its list type.
			var lista = (List<string>)x!;
			foreach (var porta in lista)
			{
				ListaPortasSeriais.Add(porta);
			}

			// If the factory returned no ports, the same five fallback names are added here, so
			// the list is never left empty.
			if (ListaPortasSeriais.Count == 0)
			{
				ListaPortasSeriais.Add("/dev/cu.usbserial-14410");
				ListaPortasSeriais.Add("COM1");
				ListaPortasSeriais.Add("COM2");
				ListaPortasSeriais.Add("dev/ttyHSL0");
				ListaPortasSeriais.Add("dev/ttyHSL1");
			}
		}, listaVetor);
	}
}
