/*
 * A presentation model for editing the hydraulic application's parameters: motor test RPM,
 * theoretical working speed and motor test revolution count, shown as text, plus the work width
 * and a section count picked from 1 to 8. UpdateParametrosAplicativo loads the stored device
 * parameters through the repository over the bus and formats them as invariant-culture text. It
 * also takes the width from the controller's section widths. The save command parses the text
 * back, writes only the values that parse, persists them with Alterar, and may then apply an
 * edited product name. ReiniciarControlador stops the controller, waits for the device monitor to
 * report no working device, and starts it again.
 */
using System.Collections;

using Solribex.Framework.Aplicacao.Messaging;
using Solribex.Maquina.Cadastro.DominioCapacidade.Mensagens.ModuloSpreader.Aplicativos;
using Solribex.Maquina.Cadastro.DominioCapacidade.Mensagens.ModuloSpreader.DispositivoAplicativos;
using Solribex.Maquina.Controladores.ModeloAplicacao.Fertil.ModeloAplicacaoControlador;
using Solribex.Maquina.Controladores.Mensagens.DispositivosTrabalhandoPorAplicacao;
using Solribex.Maquina.Mensagens.ModuloCapacidade.DispositivosAplicativo;
using Solribex.Maquina.Mensagens.ModuloOperacao.SessoesDeTrabalho.Dados;
using Solribex.Presentation.View;
using Solribex.Presentation.View.UseCase;

namespace Solribex.Maquina.Controladores.ModeloApresentacao.Aplicativos.Fertil.ModuloHidraulicoAplicativo;

public class ModeloApresentacaoConfiguracaoDoAplicativoHidraulico : PresentationModelBase<Void, Void>
{
    /// <summary>
    /// Message bus passed to every repository call for loading and saving the device application
    /// entry.
    /// </summary>
    private readonly Bus bus;
    private readonly MessageDialog messageDialog;
    private readonly NavigationController navigationController;
    /// <summary>
    /// These three values are kept as strings because they come from text input, and they are
    /// converted to numbers only when saving.
    /// </summary>
    private string quantidadeDeGirosNoTesteMotor = string.Empty;
    private string rpmNoTesteDoMotor = string.Empty;
    private float larguraDoTrabalho;
    private string velocidadeTeoricaDoTrabalho = string.Empty;
    private int quantidadeSessao;
    private System.Windows.Input.ICommand comandoSalvar;
    private MonitorDispositivos? monitorDispositivos;

    public ModeloApresentacaoConfiguracaoDoAplicativoHidraulico(
        Bus bus,
        MessageDialog messageDialog,
        NavigationController navigationController,
        ModeloAplicacaoControladorFertilMotorHidraulico modeloAplicacaoControladorFertilMotorHidraulico,
        MonitorDispositivos? monitor,
        SynchronizationContext? synchronizationContext)
    {
        this.bus = bus;
        this.messageDialog = messageDialog;
        this.navigationController = navigationController;
        ModeloAplicacaoControladorFertilMotorHidraulico = modeloAplicacaoControladorFertilMotorHidraulico;
        SynchronizationContext = synchronizationContext;
        ComandoSalvar = new SynchronizedCommand(FuncaoSalvar, SynchronizationBehavior.Ignore, true);
        ListaQuantidadeSessao = new List<int>();
        MonitorDispositivos = monitor;
        // Fills the section count choices with 1 through 8 inclusive, so the list holds exactly
        // eight entries.
        for (int quantidade = 1; quantidade <= 8; quantidade++)
        {
            ListaQuantidadeSessao.Add(quantidade);
        }
    }

    public string QuantidadeDeGirosNoTesteMotor
    {
        get => quantidadeDeGirosNoTesteMotor;
        set
        {
            // Ordinal comparison means a notification fires on any textual change, even when the
            // number is the same, e.g. "1500" replaced by "1500.0".
            if (string.Equals(quantidadeDeGirosNoTesteMotor, value, StringComparison.Ordinal))
                return;
            quantidadeDeGirosNoTesteMotor = value;
            OnPropertyChanged(nameof(QuantidadeDeGirosNoTesteMotor));
        }
    }

    public string RpmNoTesteDoMotor
    {
        get => rpmNoTesteDoMotor;
        set
        {
            if (string.Equals(rpmNoTesteDoMotor, value, StringComparison.Ordinal))
                return;
            rpmNoTesteDoMotor = value;
            OnPropertyChanged(nameof(RpmNoTesteDoMotor));
        }
    }

    public float LarguraDoTrabalho
    {
        get => larguraDoTrabalho;
        set
        {
            // Exact float comparison, so only a bit-identical value skips the notification.
            if (larguraDoTrabalho == value)
                return;
            larguraDoTrabalho = value;
            OnPropertyChanged(nameof(LarguraDoTrabalho));
        }
    }

    public string VelocidadeTeoricaDoTrabalho
    {
        get => velocidadeTeoricaDoTrabalho;
        set
        {
            if (string.Equals(velocidadeTeoricaDoTrabalho, value, StringComparison.Ordinal))
                return;
            velocidadeTeoricaDoTrabalho = value;
            OnPropertyChanged(nameof(VelocidadeTeoricaDoTrabalho));
        }
    }

    public IList ListaQuantidadeSessao { get; }

    public int QuantidadeSessao
    {
        get => quantidadeSessao;
        set
        {
            if (quantidadeSessao == value)
                return;
            quantidadeSessao = value;
            OnPropertyChanged(nameof(QuantidadeSessao));
        }
    }

    public System.Windows.Input.ICommand ComandoSalvar
    {
        get => comandoSalvar;
        set
        {
            if (Equals(comandoSalvar, value))
                return;
            comandoSalvar = value;
            OnPropertyChanged(nameof(ComandoSalvar));
        }
    }

    public ModeloAplicacaoControladorFertilMotorHidraulico ModeloAplicacaoControladorFertilMotorHidraulico { get; }

    public SynchronizationContext? SynchronizationContext { get; }

    /// <summary>
    /// Private, yet it still raises a change notification; the constructor assigns the monitor
    /// through this setter.
    /// </summary>
    private MonitorDispositivos? MonitorDispositivos
    {
        get => monitorDispositivos;
        set
        {
            if (Equals(monitorDispositivos, value))
                return;
            monitorDispositivos = value;
            OnPropertyChanged(nameof(MonitorDispositivos));
        }
    }

    /// <summary>
    /// Looks up the device application entry with ObterOuInicializar, passing the device identity
    /// for both identity arguments. On success it builds ParametrosAplicativoSpreader from the
    /// listed parameters and formats each nullable value with the invariant culture, turning null
    /// into an empty string, so 1500.5 always shows as "1500.5" whatever the device locale.
    /// </summary>
    public async void UpdateParametrosAplicativo()
    {
        var consultaDispAplicativo = await RepositorioDispositivoAplicativoSpreader
            .ObterOuInicializar(bus, ModeloAplicacaoControladorFertilMotorHidraulico.SessaoDoDispositivo.Identidade.IdentidadeDispositivo, ModeloAplicacaoControladorFertilMotorHidraulico.SessaoDoDispositivo.Identidade.IdentidadeDispositivo).NoSync();
        // When the lookup yields no value, the three text fields keep whatever they held before.
        if (consultaDispAplicativo.TryGetValue(out var dispositivoAplicativo, out _))
        {
            ParametrosAplicativoSpreader parametrosAplicativoSpreader = ParametrosAplicativoSpreader.Criar(dispositivoAplicativo.Parametros.ListarParametros());
            RpmNoTesteDoMotor = parametrosAplicativoSpreader.RpmCalibracao?.ToString(System.Globalization.CultureInfo.InvariantCulture) ?? string.Empty;
            VelocidadeTeoricaDoTrabalho = parametrosAplicativoSpreader.VelocidadeTeorica?.ToString(System.Globalization.CultureInfo.InvariantCulture) ?? string.Empty;
            QuantidadeDeGirosNoTesteMotor = parametrosAplicativoSpreader.QuantidadeDeGirosNoTesteMotor?.ToString(System.Globalization.CultureInfo.InvariantCulture) ?? string.Empty;
        }

        // The width is the sum of all section widths, e.g. sections of 3, 3 and 2.5 give 8.5. It
        // is left unchanged when there is no controller.
        if (ModeloAplicacaoControladorFertilMotorHidraulico.Controlador is not null)
            LarguraDoTrabalho = (float)ModeloAplicacaoControladorFertilMotorHidraulico.Controlador.ConfiguracaoControlador.SessaoDeTrabalho.Secoes.Sum((SessaoDeTrabalhoSecao x) => x.Largura.Value);
    }

    /// <summary>
    /// Lifecycle hook with nothing to do when the run finishes.
    /// </summary>
    protected override Task OnRunFinishing()
    {
        return Task.CompletedTask;
    }

    /// <summary>
    /// Lifecycle hook with nothing to do when the run starts.
    /// </summary>
    protected override Task OnRunStarting(Void input)
    {
        return Task.CompletedTask;
    }

    /// <summary>
    /// Save path bound to ComandoSalvar. It reloads the entry, overwrites only the fields whose
    /// text parses, and leaves the stored value as it was for empty or invalid text such as "abc".
    /// Alterar runs whenever the lookup succeeded, even if nothing parsed.
    /// </summary>
    private async void FuncaoSalvar()
    {
        var consultaDispAplicativo = await RepositorioDispositivoAplicativoSpreader
            .ObterOuInicializar(bus, ModeloAplicacaoControladorFertilMotorHidraulico.SessaoDoDispositivo.Identidade.IdentidadeDispositivo, ModeloAplicacaoControladorFertilMotorHidraulico.SessaoDoDispositivo.Identidade.IdentidadeDispositivo).NoSync();
        if (consultaDispAplicativo.TryGetValue(out var dispositivoAplicativo, out _))
        {
            // Parsing with the invariant culture matches the formatting in
            // UpdateParametrosAplicativo, so "12.5" round-trips. NumberStyles.Float has no
            // thousands separator, so "12,5" fails and the old value stays.
            if (float.TryParse(RpmNoTesteDoMotor, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var rpmMotor))
            {
                dispositivoAplicativo.Parametros.RpmCalibracao = rpmMotor;
            }
            if (float.TryParse(VelocidadeTeoricaDoTrabalho, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var velocidadeTeorica))
            {
                dispositivoAplicativo.Parametros.VelocidadeTeorica = velocidadeTeorica;
            }
            // Uses the current culture and accepts integers only, so "10.0" fails and the stored
            // count is kept.
            if (int.TryParse(QuantidadeDeGirosNoTesteMotor, out var quantidadeDeGirosNoTesteMotor))
            {
                dispositivoAplicativo.Parametros.QuantidadeDeGirosNoTesteMotor = quantidadeDeGirosNoTesteMotor;
            }
            await RepositorioDispositivoAplicativoSpreader
                .Alterar(bus, ModeloAplicacaoControladorFertilMotorHidraulico.SessaoDoDispositivo.Identidade.IdentidadeDispositivo, dispositivoAplicativo).NoSync();
        }

        // The product-name step below runs only when the controller model has an identity and a
        // device monitor was supplied.
        if (ModeloAplicacaoControladorFertilMotorHidraulico.Identidade == null)
            return;
        if (monitorDispositivos == null) return;

        // Runs the alter-parameter command only when the edited first product name differs from
        // the applied one.
        if (ModeloAplicacaoControladorFertilMotorHidraulico.ParametrosEditavel.NomeProdutoP1 != ModeloAplicacaoControladorFertilMotorHidraulico.Parametros.NomeProdutoP1)
        {
            ModeloAplicacaoControladorFertilMotorHidraulico.ComandoAlteraParametroFertil.Execute(true);
        }
    }

    /// <summary>
    /// Stops the controller, then polls once a second while the monitor still has a selected
    /// working device, and afterwards starts the controller again. It does nothing without a
    /// monitor.
    /// </summary>
    private async Task ReiniciarControlador()
    {
        if (monitorDispositivos == null)
            return;
        ModeloAplicacaoControladorFertilMotorHidraulico.ComandoFinalizar.Execute(null);
        var cont = 0;
        while (monitorDispositivos.MonitorDispositivosTrabalhando.Selecionado != null)
        {
            await Task.Delay(1000).NoSync();
            cont++;
            // After the tenth one-second wait, roughly ten seconds, it stops retrying: it shows a
            // critical dialog, finishes the model and ends the process.
            if (cont < 10)
                continue;
            await messageDialog.ShowAsync("Erro trocando secões fechando aplicação", "Erro", EventLevel.Critical, MessageDialogResult.OK).WithSync();
            await Finish(Void.Value).WithSync();
            Environment.Exit(0);
        }

        ModeloAplicacaoControladorFertilMotorHidraulico.ComandoInicializar.Execute(null);
    }
}
