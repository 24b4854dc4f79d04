/*
 * Backs a report screen that shows time in translation, worked and stopped as percentage strings,
 * and that loads the client record. Between OnRunStarting and OnRunFinishing it listens to the
 * controller's PropertyChanged event. At most once per whole second, it recomputes the three
 * shares from TempoEmTranslado, TempoProdutivo and TempoImprodutivo. ComandoBuscarCliente sends an
 * ObterCliente query over the Bus using the controller's device and client identities. It does
 * this only after SetMonitorDispositivos has supplied a monitor whose selected working device has
 * a Trabalho. A failed query leaves Cliente unchanged.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Solribex.Maquina.Controladores.Mensagens.DispositivosTrabalhandoPorAplicacao;
using Solribex.Maquina.Controladores.ModeloAplicacao.Fertil.ModeloAplicacaoControlador;
using Solribex.Maquina.Mensagens.ModuloCapacidade.Clientes;
using Solribex.Maquina.Mensagens.ModuloCapacidade.Clientes.Dados;
using Solribex.Mathematics.Model.Dimensions.Time;
using Solribex.Presentation.View;
using Solribex.Presentation.View.UseCase;

namespace Solribex.Maquina.Controladores.ModeloApresentacao.Aplicativos.Fertil.ModuloEletricoTaxaFixaAplicativo;

public class ModeloApresentacaoRelatorioEletricoTaxaFixa : PresentationModelBase<Void, Void>
{
    /// <summary>
    /// Records seconds since local midnight at construction. It serves as the throttle stamp in
    /// Indicadores_PropertyChanged.
    /// </summary>
    private int timeIndicador = (int)DateTime.Now.TimeOfDay.TotalSeconds;
    /// <summary>
    /// These percentage strings stay empty until the first successful computation.
    /// </summary>
    private string enTransladoPorcentagem = string.Empty;
    private string trabalhadoPorcentagem = string.Empty;
    private string paradoPorcentagem = string.Empty;
    private MonitorDispositivos monitorDispositivos;
    private Cliente cliente;
    public ModeloApresentacaoRelatorioEletricoTaxaFixa(
        Solribex.Framework.Aplicacao.Messaging.Bus bus,
        ModeloAplicacaoControladorFertilMotorEletricoTaxaFixa modeloAplicacaoControladorFertilMotorEletricoTaxaFixa)
    {
        this.Bus = bus;
        this.ModeloAplicacaoControladorFertilMotorEletricoTaxaFixa = modeloAplicacaoControladorFertilMotorEletricoTaxaFixa;
        this.ComandoBuscarCliente = new SynchronizedCommand(this.TaskBuscarCliente);
    }

    public ICommand ComandoBuscarCliente { get; }

    public MonitorDispositivos MonitorDispositivos
    {
        get => this.monitorDispositivos;
        set
        {
            if (Equals(this.monitorDispositivos, value))
                return;

            this.monitorDispositivos = value;
            this.OnPropertyChanged(nameof(this.MonitorDispositivos));
        }
    }

    /// <summary>
    /// Gets the value of EnTransladoPorcentagem
    /// </summary>
    public string EnTransladoPorcentagem
    {
        get => this.enTransladoPorcentagem;
        private set
        {
            if (string.Equals(this.enTransladoPorcentagem, value, StringComparison.Ordinal))
                return;

            this.enTransladoPorcentagem = value;
            this.OnPropertyChanged(nameof(this.EnTransladoPorcentagem));
        }
    }

    /// <summary>
    /// Gets the value of TrabalhadoPorcentagem
    /// </summary>
    public string TrabalhadoPorcentagem
    {
        get => this.trabalhadoPorcentagem;
        private set
        {
            if (string.Equals(this.trabalhadoPorcentagem, value, StringComparison.Ordinal))
                return;

            this.trabalhadoPorcentagem = value;
            this.OnPropertyChanged(nameof(this.TrabalhadoPorcentagem));
        }
    }

    /// <summary>
    /// Gets the value of ParadoPorcentagem
    /// </summary>
    public string ParadoPorcentagem
    {
        get => this.paradoPorcentagem;
        private set
        {
            if (string.Equals(this.paradoPorcentagem, value, StringComparison.Ordinal))
                return;

            this.paradoPorcentagem = value;
            this.OnPropertyChanged(nameof(this.ParadoPorcentagem));
        }
    }

    public Solribex.Framework.Aplicacao.Messaging.Bus Bus { get; }

    public ModeloAplicacaoControladorFertilMotorEletricoTaxaFixa ModeloAplicacaoControladorFertilMotorEletricoTaxaFixa { get; }
    public Cliente Cliente
    {
        get => this.cliente;
        private set
        {
            if (Equals(this.cliente, value))
                return;

            this.cliente = value;
            this.OnPropertyChanged(nameof(this.Cliente));
            return;
        }
    }
    protected async override Task OnRunFinishing()
    {
        // Undoes the subscription made in OnRunStarting, so events only update the percentages
        // while the screen runs.
        this.ModeloAplicacaoControladorFertilMotorEletricoTaxaFixa.PropertyChanged -= this.Indicadores_PropertyChanged;
    }

    protected async override Task OnRunStarting(Void input)
    {
        this.ModeloAplicacaoControladorFertilMotorEletricoTaxaFixa.PropertyChanged += this.Indicadores_PropertyChanged;
    }

    public void SetMonitorDispositivos(MonitorDispositivos monitor)
    {
        this.MonitorDispositivos = monitor;
    }

    public async Task TaskBuscarCliente()
    {
        // Returns early if any link from the monitor down to the selected device's Trabalho is
        // null. The client identity itself comes from the controller, not from the monitor.
        if (this.MonitorDispositivos == null || this.MonitorDispositivos.MonitorDispositivosTrabalhando == null || this.MonitorDispositivos.MonitorDispositivosTrabalhando.Selecionado == null || this.MonitorDispositivos.MonitorDispositivosTrabalhando.Selecionado.Trabalho == null)
            return;

        var query = new ObterCliente(
            identidadeDispositivo: this.ModeloAplicacaoControladorFertilMotorEletricoTaxaFixa.Identidade.IdentidadeDispositivo,
            identidadeCliente: this.ModeloAplicacaoControladorFertilMotorEletricoTaxaFixa.SessaoDoDispositivo.Configuracao.IdentidadeCliente
        );

        // Sends the query over the Bus and awaits the result.
        var result = await this.Bus.Send(query).WithSync();
        // Only a success is handled. The error is discarded and Cliente keeps its previous value.
        if (result.TryGetValue(out var cliente, out var error))
        {
            this.Cliente = cliente;
            return;
        }
    }
    private void Indicadores_PropertyChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        // Counts whole seconds since local midnight, truncated.
        var now = (int)DateTime.Now.TimeOfDay.TotalSeconds;
        // Both values are integers, so this skips only when now equals the stamp. For example,
        // with stamp 3600, now 3600 is skipped and now 3601 proceeds. After midnight, now is less
        // than the stamp, so the event proceeds and resets the stamp.
        if (now >= this.timeIndicador && now - this.timeIndicador < 1)
            return;

        // The stamp is updated before the Rendimento check. An event that exits there still uses
        // up the current second.
        this.timeIndicador = now;
        // Rendimento is checked only for presence. Its value plays no part in the percentages
        // below.
        if (!this.ModeloAplicacaoControladorFertilMotorEletricoTaxaFixa.Indicadores.Rendimento.HasValue)
            return;

        // Missing times count as zero, so the total is the sum of whichever times are present.
        var TempoTotal = (this.ModeloAplicacaoControladorFertilMotorEletricoTaxaFixa.Indicadores.TempoEmTranslado ?? Second.Zero) + (this.ModeloAplicacaoControladorFertilMotorEletricoTaxaFixa.Indicadores.TempoProdutivo ?? Second.Zero) + (this.ModeloAplicacaoControladorFertilMotorEletricoTaxaFixa.Indicadores.TempoImprodutivo ?? Second.Zero);
        // Guards the divisions below against a zero total. In that case the previous strings stay
        // on screen.
        if (TempoTotal.Value == 0)
            return;
        // With 60 productive, 30 in translation and 10 idle, the total is 100. That gives 60, 30
        // and 10 percent.
        var porcentagemTrabalhado = ((this.ModeloAplicacaoControladorFertilMotorEletricoTaxaFixa.Indicadores.TempoProdutivo ?? Second.Zero).Value * 100) / TempoTotal.Value;
        var porcentagemEnTranslado = ((this.ModeloAplicacaoControladorFertilMotorEletricoTaxaFixa.Indicadores.TempoEmTranslado ?? Second.Zero).Value * 100) / TempoTotal.Value;
        var porcentagemParado = ((this.ModeloAplicacaoControladorFertilMotorEletricoTaxaFixa.Indicadores.TempoImprodutivo ?? Second.Zero).Value * 100) / TempoTotal.Value;
        // Invariant culture with F2 always uses a dot and two decimals, for example "30.00%",
        // regardless of the device's locale.
        this.EnTransladoPorcentagem = porcentagemEnTranslado.ToString("F2", System.Globalization.CultureInfo.InvariantCulture) + "%";
        this.TrabalhadoPorcentagem = porcentagemTrabalhado.ToString("F2", System.Globalization.CultureInfo.InvariantCulture) + "%";
        this.ParadoPorcentagem = porcentagemParado.ToString("F2", System.Globalization.CultureInfo.InvariantCulture) + "%";
    }
}
