/*
 * Drives a tank configuration screen for three product tanks. OnRunStarting takes a controller
 * type identity and three current tank amounts, then fetches the device session over the bus. It
 * loads the controlling device record, creating the applying and controlling records when the
 * first lookup fails, and fills each DadosTanque with a name, capacity, alarm percentage and
 * current level. The selection command clears the other tanks' flags, and the fill command sends
 * ComandoAbastecerTanque for each selected tank in P1, P2, P3 order. The session stored at start
 * is shared with the fill command, which does nothing until it is set.
 */
using System.Windows.Input;
using Solribex.Framework.Aplicacao.Messaging;
using Solribex.Maquina.Mensagens.ModuloOperacao.SessoesDoDispositivo;
using Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloFertil.DispositivosControlando;
using Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloFertil.DispositivosAplicando;
using Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloFertil.TiposControlador;
using Solribex.Maquina.Controladores.Mensagens.Controladores;
using Solribex.Maquina.Controladores.Mensagens.Fertil;
using Solribex.Maquina.Controladores.Mensagens.Fertil.ComandoFertilEspecifico;
using Solribex.Maquina.Controladores.ModeloAplicacao.Fertil.Resources;
using Solribex.Maquina.Controladores.ModeloApresentacao.Aplicativos.Fertil.Utils;
using Solribex.Maquina.Mensagens.ModuloControlador.TiposControlador.Dados;
using Solribex.Maquina.Mensagens.ModuloControlador.DispositivosControlando.Dados;
using Solribex.Maquina.Mensagens.ModuloOperacao.SessoesDoDispositivo.Dados;
using Solribex.Mathematics.Model.Dimensions.Length;
using Solribex.Presentation.View;
using Solribex.Presentation.View.UseCase;

namespace Solribex.Maquina.Controladores.ModeloApresentacao.Aplicativos.Fertil.TelasGeraisDeConfiguracao;

/// <summary>
/// The input tuple carries the controller type identity and an array with the current amount in kg
/// for each tank, read by index 0, 1 and 2. The output is Void.
/// </summary>
public class ModeloApresentacaoConfiguracaoTanque : PresentationModelBase<Tuple<IdentidadeTipoControlador, float[]>, Void>
{
    private readonly NavigationController navigationController;

    private readonly Bus bus;

    private readonly MessageDialog messageDialog;

    /// <summary>
    /// Replaced by the input identity in OnRunStarting and reused when building the controlling
    /// device identity in each fill command.
    /// </summary>
    private IdentidadeTipoControlador identidadeTipoControlador = new();

    /// <summary>
    /// Assigned by the session lookup in OnRunStarting; FuncaoAbastecer returns at once while it is
    /// null.
    /// </summary>
    private SessaoDoDispositivo? sessaoDispositivo;

    private ICommand comandoVoltar;

    private ICommand comandoAbastecer;

    private ICommand comandoSelecionarTanque;

    /// <summary>
    /// The tank objects are created once and mutated in place by OnRunStarting and the commands, so
    /// the TanqueP setters below fire only if a whole object is replaced.
    /// </summary>
    private DadosTanque tanqueP1 = new(EnumProduto.P1);

    private DadosTanque tanqueP2 = new(EnumProduto.P2);

    private DadosTanque tanqueP3 = new(EnumProduto.P3);

    public ModeloApresentacaoConfiguracaoTanque(
        Bus bus,
        MessageDialog messageDialog,
        NavigationController navigationController)
    {
        this.bus = bus;
        this.messageDialog = messageDialog;

        // Commands are created before navigationController is assigned; none runs until invoked,
        // so only FuncaoVoltar depends on it later.
        ComandoVoltar = new SynchronizedCommand(FuncaoVoltar);
        ComandoAbastecer = new SynchronizedCommand(FuncaoAbastecer);
        ComandoSelecionarTanque = new SynchronizedCommand(FuncaoComandoSelecionarTanque);

        this.navigationController = navigationController;
    }

    public ICommand ComandoVoltar
    {
        get => comandoVoltar;
        set
        {
            // The Equals guard skips the change notification when the same instance is set again.
            if (Equals(comandoVoltar, value)) return;
            comandoVoltar = value;
            OnPropertyChanged(nameof(ComandoVoltar));
        }
    }

    public ICommand ComandoAbastecer
    {
        get => comandoAbastecer;
        set
        {
            if (Equals(comandoAbastecer, value)) return;
            comandoAbastecer = value;
            OnPropertyChanged(nameof(ComandoAbastecer));
        }
    }

    public ICommand ComandoSelecionarTanque
    {
        get => comandoSelecionarTanque;
        set
        {
            if (Equals(comandoSelecionarTanque, value)) return;
            comandoSelecionarTanque = value;
            OnPropertyChanged(nameof(ComandoSelecionarTanque));
        }
    }

    public DadosTanque TanqueP1
    {
        get => tanqueP1;
        set
        {
            if (Equals(tanqueP1, value)) return;
            tanqueP1 = value;
            OnPropertyChanged(nameof(TanqueP1));
        }
    }

    public DadosTanque TanqueP2
    {
        get => tanqueP2;
        set
        {
            if (Equals(tanqueP2, value)) return;
            tanqueP2 = value;
            OnPropertyChanged(nameof(TanqueP2));
        }
    }

    public DadosTanque TanqueP3
    {
        get => tanqueP3;
        set
        {
            if (Equals(tanqueP3, value)) return;
            tanqueP3 = value;
            OnPropertyChanged(nameof(TanqueP3));
        }
    }

    protected override async Task OnRunStarting(Tuple<IdentidadeTipoControlador, float[]> input)
    {
        identidadeTipoControlador = input.Item1;

        // Anything other than exactly three amounts shows a dialog and returns, leaving the tanks
        // with their constructed defaults and the session unset.
        if (input.Item2.Length != 3)
        {
            await messageDialog.ShowAsync(StringsFertil.DadosDeTanqueInvalidos).WithSync();
            return;
        }

        var resultSessaoAtual = await bus.Send(new ObterSessaoDoDispositivo()).WithSync();
        // Fails both when no session is returned and when any warning other than NENHUM comes with
        // it.
        if (!resultSessaoAtual.TryGetValue(out sessaoDispositivo, out var avisos) || avisos is not AvisosSessaoDoDispositivo.NENHUM)
        {
            await messageDialog.ShowAsync(StringsFertil.ErroObtendoSessaoDoDispositivo).WithSync();
            return;
        }

        var resultDispositivoControlandoFertil = await RepositorioDispositivoControlandoFertil.Obter(
            bus,
            sessaoDispositivo.Identidade.IdentidadeDispositivo,
            sessaoDispositivo.Identidade.IdentidadeDispositivo,
            (IdentidadeTipoControladorFertil)identidadeTipoControlador.Valor).WithSync();

        // Fallback path: the applying device record is obtained or initialized first, then the
        // controlling record is obtained or initialized with a Metre(3) argument. A failure at
        // either step shows the same not-found dialog.
        if (!resultDispositivoControlandoFertil.TryGetValue(out var dispositivoControlandoFertil, out var avisosDispositivoControlandoFertil))
        {
            var resultDispositivoAplicandoFertil = await RepositorioDispositivoAplicandoFertil.ObterOuInicializar(
                bus,
                sessaoDispositivo.Identidade.IdentidadeDispositivo,
                sessaoDispositivo.Identidade.IdentidadeDispositivo).WithSync();

            if (!resultDispositivoAplicandoFertil.TryGetValue(out var dispositivoAplicandoFertil, out var avisosDispositivoAplicandoFertil))
            {
                await messageDialog.ShowAsync(StringsFertil.DispositivoControlandoNaoEncontrado).WithSync();
                return;
            }

            resultDispositivoControlandoFertil = await RepositorioDispositivoControlandoFertil.ObterOuInicializar(
                bus,
                sessaoDispositivo.Identidade.IdentidadeDispositivo,
                sessaoDispositivo.Identidade.IdentidadeDispositivo,
                (IdentidadeTipoControladorFertil)identidadeTipoControlador.Valor,
                new Metre(3)).WithSync();

            if (!resultDispositivoControlandoFertil.TryGetValue(out dispositivoControlandoFertil, out avisosDispositivoControlandoFertil))
            {
                await messageDialog.ShowAsync(StringsFertil.DispositivoControlandoNaoEncontrado).WithSync();
                return;
            }
        }

        // Each tank takes the same three defaults. An empty or null name uses the localized
        // product label. A null or non-positive capacity becomes 100, so 0 gives 100 and 250 stays
        // 250. A null alarm percentage becomes 0.
        TanqueP1.Nome = string.IsNullOrEmpty(dispositivoControlandoFertil!.Parametros.NomeProdutoP1) ? StringsFertil.ApresentacaoVelocidadeSimuladaProduto1 : dispositivoControlandoFertil.Parametros.NomeProdutoP1;
        TanqueP1.Capacidade = dispositivoControlandoFertil.Parametros.CapacidadeDoTanqueP1 is not null && dispositivoControlandoFertil.Parametros.CapacidadeDoTanqueP1 > 0 ? (float)dispositivoControlandoFertil.Parametros.CapacidadeDoTanqueP1 : 100;
        TanqueP1.PorcentagemNivelDoAlarme = dispositivoControlandoFertil.Parametros.PorcentagemNivelDoAlarmeP1.GetValueOrDefault();
        TanqueP1.TanqueAtualEmKg = input.Item2[0];

        TanqueP2.Nome = string.IsNullOrEmpty(dispositivoControlandoFertil!.Parametros.NomeProdutoP2) ? StringsFertil.ApresentacaoVelocidadeSimuladaProduto2 : dispositivoControlandoFertil.Parametros.NomeProdutoP2;
        TanqueP2.Capacidade = dispositivoControlandoFertil.Parametros.CapacidadeDoTanqueP2 is not null && dispositivoControlandoFertil.Parametros.CapacidadeDoTanqueP2 > 0 ? (float)dispositivoControlandoFertil.Parametros.CapacidadeDoTanqueP2 : 100;
        TanqueP2.PorcentagemNivelDoAlarme = dispositivoControlandoFertil.Parametros.PorcentagemNivelDoAlarmeP2.GetValueOrDefault();
        TanqueP2.TanqueAtualEmKg = input.Item2[1];

        TanqueP3.Nome = string.IsNullOrEmpty(dispositivoControlandoFertil!.Parametros.NomeProdutoP3) ? StringsFertil.ApresentacaoVelocidadeSimuladaProduto3 : dispositivoControlandoFertil.Parametros.NomeProdutoP3;
        TanqueP3.Capacidade = dispositivoControlandoFertil.Parametros.CapacidadeDoTanqueP3 is not null && dispositivoControlandoFertil.Parametros.CapacidadeDoTanqueP3 > 0 ? (float)dispositivoControlandoFertil.Parametros.CapacidadeDoTanqueP3 : 100;
        TanqueP3.PorcentagemNivelDoAlarme = dispositivoControlandoFertil.Parametros.PorcentagemNivelDoAlarmeP3.GetValueOrDefault();
        TanqueP3.TanqueAtualEmKg = input.Item2[2];

        // Tank 1 starts selected, so filling without choosing a tank targets P1.
        TanqueP1.Selecionado = true;
    }

    private async Task FuncaoAbastecer()
    {
        if (sessaoDispositivo is null)
        {
            return;
        }

        // Zero means success. Each later tank is filled only while the result is still zero, so
        // with P1 and P3 selected and P1 returning EXCEPTION, P3 is never sent.
        AvisosControlador result = 0;

        if (TanqueP1.Selecionado)
            result = await AbastecerTanque(TanqueP1).WithSync();

        if (TanqueP2.Selecionado && result == 0)
            result = await AbastecerTanque(TanqueP2).WithSync();

        if (TanqueP3.Selecionado && result == 0)
            result = await AbastecerTanque(TanqueP3).WithSync();

        if (result != 0)
        {
            // Only EXCEPTION shows a message; any other nonzero warning ends the fill silently.
            switch (result)
            {
                case AvisosControlador.EXCEPTION:
                    await messageDialog.ShowAsync(StringsFertil.ErroAoAbastecerOTanque).WithSync();
                    break;
            }
        }

        // Selections and entered amounts are cleared whatever the outcome. With Abastecer null,
        // the next fill of a tank defaults to its full capacity.
        TanqueP1.Selecionado = false;
        TanqueP1.Abastecer = null;

        TanqueP2.Selecionado = false;
        TanqueP2.Abastecer = null;

        TanqueP3.Selecionado = false;
        TanqueP3.Abastecer = null;
    }

    private async Task<AvisosControlador> AbastecerTanque(DadosTanque tanque)
    {
        // A missing amount falls back to the capacity, so a tank of capacity 100 with nothing
        // entered is sent 100. The command carries the device identity, the controlling device
        // identity, the tank Id, the amount and true.
        var abastecer = tanque.Abastecer ?? tanque.Capacidade;
        var result = await bus.Send(
            new ComandoAbastecerTanque(
                sessaoDispositivo!.Identidade.IdentidadeDispositivo,
                new IdentidadeDispositivoControlando(
                    sessaoDispositivo.Identidade.IdentidadeDispositivo,
                    identidadeTipoControlador),
                tanque.Id,
                abastecer,
                true)).WithSync();

        if (result != 0)
            return result;

        // The local level changes only on success and is set to the amount sent, not added to the
        // previous level. A level of 30 with an amount of 50 becomes 50.
        tanque.TanqueAtualEmKg = abastecer;
        return result;
    }

    private async Task FuncaoVoltar()
    {
        // Removes this model from the navigation stack, returning to the previous screen.
        await navigationController.PopAsync(this).WithSync();
    }

    private void FuncaoComandoSelecionarTanque(object tanqueSelecionado)
    {
        // The command parameter is compared by its string form. "1", "2" and "3" clear the other
        // two tanks' flags without setting the chosen tank's own flag, and any other value changes
        // nothing.
        switch (tanqueSelecionado.ToString())
        {
            case "1":
                TanqueP2.Selecionado = false;
                TanqueP3.Selecionado = false;
                break;

            case "2":
                TanqueP1.Selecionado = false;
                TanqueP3.Selecionado = false;
                break;

            case "3":
                TanqueP1.Selecionado = false;
                TanqueP2.Selecionado = false;
                break;
        }
    }
}
