/*
 * Report screen for the hydraulic controller model. It holds status percentages as text, a total
 * area value and a count of tank refills for binding, and it fetches the client record for the
 * device's configured client over the message bus. Each property setter raises PropertyChanged
 * only when the stored value actually differs. The run hooks do no work, so the client lookup
 * happens only when ComandoBuscarCliente is invoked.
 */
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;
using System.Windows.Input;
using Solribex.Framework.Aplicacao.Messaging;
using Solribex.Maquina.Controladores.ModeloAplicacao.Fertil.ModeloAplicacaoControlador;
using Solribex.Maquina.Controladores.Mensagens.DispositivosTrabalhandoPorAplicacao;
using Solribex.Maquina.Mensagens.ModuloCapacidade.Clientes;
using Solribex.Maquina.Mensagens.ModuloCapacidade.Clientes.Dados;
using Solribex.Presentation.View;
using Solribex.Presentation.View.UseCase;

namespace Solribex.Maquina.Controladores.ModeloApresentacao.Aplicativos.Fertil.ModuloHidraulicoAplicativo;

public class ModeloApresentacaoRelatorioHidraulico : PresentationModelBase<Solribex.Void, Solribex.Void>
{
    public ModeloApresentacaoRelatorioHidraulico(Bus bus, ModeloAplicacaoControladorFertilMotorHidraulico modeloAplicacaoControladorFertilMotorHidraulico, MonitorDispositivos monitor)
    {
        Bus = bus;
        ModeloAplicacaoControladorFertilMotorHidraulico = modeloAplicacaoControladorFertilMotorHidraulico;
        // Client lookups go through a SynchronizedCommand with queued behavior, created once in
        // the constructor.
        ComandoBuscarCliente = new SynchronizedCommand(TaskBuscarCliente, SynchronizationBehavior.Queued, true);

        MonitorDispositivos = monitor;
    }

    /// <summary>
    /// Text is compared ordinally, so bindings are notified only when the exact characters change;
    /// the field starts empty rather than null.
    /// </summary>
    private string enTransladoPorcentagem = string.Empty;
    public string EnTransladoPorcentagem
    {
        get => this.enTransladoPorcentagem;
        private set
        {
            if (string.Equals(this.enTransladoPorcentagem, value, System.StringComparison.Ordinal)) return;
            this.enTransladoPorcentagem = value;
            this.OnPropertyChanged(nameof(EnTransladoPorcentagem));
        }
    }

    private string trabalhadoPorcentagem = string.Empty;
    public string TrabalhadoPorcentagem
    {
        get => this.trabalhadoPorcentagem;
        private set
        {
            if (string.Equals(this.trabalhadoPorcentagem, value, System.StringComparison.Ordinal)) return;
            this.trabalhadoPorcentagem = value;
            this.OnPropertyChanged(nameof(TrabalhadoPorcentagem));
        }
    }

    private string paradoPorcentagem = string.Empty;
    public string ParadoPorcentagem
    {
        get => this.paradoPorcentagem;
        private set
        {
            if (string.Equals(this.paradoPorcentagem, value, System.StringComparison.Ordinal)) return;
            this.paradoPorcentagem = value;
            this.OnPropertyChanged(nameof(ParadoPorcentagem));
        }
    }

    private double valorAreaTotal;
    public double ValorAreaTotal
    {
        get => this.valorAreaTotal;
        set
        {
            if (this.valorAreaTotal == value) return;
            this.valorAreaTotal = value;
            this.OnPropertyChanged(nameof(ValorAreaTotal));
        }
    }

    private int countTanqueAbastecido;
    public int CountTanqueAbastecido
    {
        get => this.countTanqueAbastecido;
        set
        {
            if (this.countTanqueAbastecido == value) return;
            this.countTanqueAbastecido = value;
            this.OnPropertyChanged(nameof(CountTanqueAbastecido));
        }
    }

    public ICommand ComandoBuscarCliente { get; }
    public MonitorDispositivos MonitorDispositivos { get; }

    public Bus Bus { get; }
    public ModeloAplicacaoControladorFertilMotorHidraulico ModeloAplicacaoControladorFertilMotorHidraulico { get; }

    /// <summary>
    /// Stays null until a lookup succeeds; because the setter is private, only TaskBuscarCliente
    /// assigns it within this class.
    /// </summary>
    private Cliente? cliente;
    public Cliente? Cliente
    {
        get => this.cliente;
        private set
        {
            if (object.Equals(this.cliente, value)) return;
            this.cliente = value;
            this.OnPropertyChanged(nameof(Cliente));
        }
    }

    public async Task TaskBuscarCliente()
    {
        // With no working device selected, the lookup is skipped and Cliente keeps its current
        // value.
        if (this.MonitorDispositivos.MonitorDispositivosTrabalhando.Selecionado is null)
            return;

        // The request pairs the controller model's device identity with the client identity taken
        // from the device session's configuration.
        ObterCliente obterCliente = new(this.ModeloAplicacaoControladorFertilMotorHidraulico.Identidade.IdentidadeDispositivo, this.ModeloAplicacaoControladorFertilMotorHidraulico.SessaoDoDispositivo.Configuracao.IdentidadeCliente);
        Result<Cliente, AvisosCliente> result = await this.Bus.Send(obterCliente).WithSync();

        // On success the client is stored and bindings are notified; on a failed result Cliente
        // keeps its previous value.
        if (result.TryGetValue(out Cliente? cliente, out AvisosCliente? error))
        {
            this.Cliente = cliente;
            return;
        }
    }

    /// <summary>
    /// Both run hooks complete at once; this screen subscribes to no events, so there is nothing to
    /// release when a run ends.
    /// </summary>
    protected override Task OnRunFinishing()
    {
        return Task.CompletedTask;
    }

    protected override Task OnRunStarting(Solribex.Void input)
    {
        return Task.CompletedTask;
    }
}
