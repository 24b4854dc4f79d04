/*
 * Backs a report menu for a single job, showing the job's name and opening its map, report or
 * alarm list. On start it first asks the message bus for the device session, then for the job,
 * using that session's device identity together with the job identity it was given. If the session
 * lookup fails, a dialog shows the warning and the stored job identity stays at its default, so
 * the report and alarm screens would receive that default. The report and alarm screens are pushed
 * with the stored job identity. The map screen takes no input.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;

using Solribex.Framework.Aplicacao.Messaging;
using Solribex.Maquina.Controladores.ModeloApresentacao.Aplicativos.Fertil.ModuloHidraulicoAplicativo;
using Solribex.Maquina.Controladores.ModeloApresentacao.Aplicativos.Fertil.TelasGeraisDeConfiguracao;
using Solribex.Maquina.Controladores.ModeloAplicacao.Fertil;
using Solribex.Maquina.Mensagens.ModuloCapacidade.Trabalhos;
using Solribex.Maquina.Mensagens.ModuloCapacidade.Trabalhos.Dados;
using Solribex.Maquina.Mensagens.ModuloOperacao.SessoesDoDispositivo;
using Solribex.Maquina.Mensagens.ModuloOperacao.SessoesDoDispositivo.Dados;
using Solribex.Presentation.View;
using Solribex.Presentation.View.UseCase;

namespace Solribex.Maquina.Controladores.ModeloApresentacao.Aplicativos.Fertil.TelasMenus;

/// <summary>
/// Este modelo de apresentação realiza a apresentação da página de menu relatórios, exibindo o nome do trabalho
/// selecionado e permitindo-nos ver: Trabalhos, Lista de alarmes e o Mapa do Trabalho
/// </summary>
public class ModeloApresentacaoTelaSelecaoMenuRelatorio
    : PresentationModelBase<IdentidadeTrabalho, Void>
{
    private readonly NavigationController navigationController;
    private readonly Bus bus;
    private readonly MessageDialog messageDialog;
    private readonly Factory<PresenterBase<ModeloApresentacaoMapaTrabalhoHidraulico, Void, Void>> fabricaApresentacaoMapaTrabalho;
    private readonly Factory<PresenterBase<ModeloApresentacaoListaDeAlarmes, IdentidadeTrabalho, Void>> fabricaApresentacaoListaDeAlarmes;
    private readonly Factory<PresenterBase<ModeloApresentacaoRelatorioTrabalho, IdentidadeTrabalho, Void>> fabricaApresentacaoRelatorioTrabalho;
    /// <summary>
    /// Set only after the session lookup succeeds; the report and alarm commands read it when they
    /// run, not when they are created.
    /// </summary>
    private IdentidadeTrabalho identidadeTrabalho;
    private ICommand comandoVoltar;
    private string nomeDoTrabalho;

    public ModeloApresentacaoTelaSelecaoMenuRelatorio
    (
        NavigationController navigationController,
        Bus bus,
        MessageDialog messageDialog,
        Factory<PresenterBase<ModeloApresentacaoMapaTrabalhoHidraulico, Void, Void>>
            fabricaApresentacaoMapaTrabalho,
        Factory<PresenterBase<ModeloApresentacaoListaDeAlarmes, IdentidadeTrabalho, Void>>
            fabricaApresentacaoListaDeAlarmes,
        Factory<PresenterBase<ModeloApresentacaoRelatorioTrabalho, IdentidadeTrabalho, Void>>
            fabricaApresentacaoRelatorioTrabalho
    )
    {
        this.navigationController = navigationController;
        this.bus = bus;
        this.messageDialog = messageDialog;
        this.fabricaApresentacaoMapaTrabalho = fabricaApresentacaoMapaTrabalho;
        this.fabricaApresentacaoListaDeAlarmes = fabricaApresentacaoListaDeAlarmes;
        this.fabricaApresentacaoRelatorioTrabalho = fabricaApresentacaoRelatorioTrabalho;

        // NomeDoTrabalho starts null behind its setter, so assigning the empty string counts as a
        // change and notifies bindings before any job is loaded.
        identidadeTrabalho        = new IdentidadeTrabalho();
        NomeDoTrabalho            = string.Empty;

        // The pop is awaited and its result is discarded, so the command completes only after
        // navigation finishes.
        ComandoVoltar              = new SynchronizedCommand(async () => { _ = await navigationController.PopAsync(this).WithSync(); });
        ComandoMapaDoTrabalho      = new SynchronizedCommand(FuncaoMapaDoTrabalho);
        ComandoRelatorioDoTrabalho = new SynchronizedCommand(FuncaoRelatorioDoTrabalho);
        ComandoAlarmesDoTrabalho   = new SynchronizedCommand(FuncaoListaDeAlarmesDoTrabalho);
    }

    public ICommand ComandoVoltar
    {
        get => comandoVoltar;
        set { if (Equals(comandoVoltar, value)) { return; } comandoVoltar = value; OnPropertyChanged(); }
    }

    /// <summary>
    /// Get-only and set once in the constructor, so these three commands never need change
    /// notification.
    /// </summary>
    public ICommand ComandoMapaDoTrabalho { get; }

    public ICommand ComandoRelatorioDoTrabalho { get; }

    public ICommand ComandoAlarmesDoTrabalho { get; }

    public string NomeDoTrabalho
    {
        get => nomeDoTrabalho;
        // The comparison is ordinal, so only an exact character match skips the update. Because
        // the setter is private, only the constructor and OnRunStarting change the name.
        private set { if (string.Equals(nomeDoTrabalho, value, StringComparison.Ordinal)) { return; } nomeDoTrabalho = value; OnPropertyChanged(); }
    }

    protected override async Task OnRunStarting(IdentidadeTrabalho input)
    {
        // The session has to come first because the job query needs the device identity it
        // carries. With CancellationToken.None, this screen cannot cancel the query.
        Result<SessaoDoDispositivo, AvisosSessaoDoDispositivo> consultaObterSessaoDoDispositivo = await bus.Send(new ObterSessaoDoDispositivo(), CancellationToken.None).WithSync();
        if (!consultaObterSessaoDoDispositivo.TryGetValue(out SessaoDoDispositivo sessaoDoDispositivo, out AvisosSessaoDoDispositivo aviso1))
        {
            // The message is the resource text with the warning appended. Returning here leaves
            // the job identity and the name at their previous values.
            await messageDialog.ShowAsync(Solribex.Maquina.Controladores.ModeloAplicacao.Fertil.Resources.StringsFertil.SessaoDoDispositivoNaoEncontrada + aviso1).WithSync();
            return;
        }

        identidadeTrabalho = input;
        Result<Trabalho, AvisosTrabalho> consultaTrabalho = await bus.Send(new ObterTrabalho(sessaoDoDispositivo.Identidade.IdentidadeDispositivo, input), CancellationToken.None).WithSync();
        // If the job lookup fails, the warning is discarded and no dialog appears, so the name
        // keeps its earlier value (empty on a first run). The job identity, however, has already
        // been updated.
        if (consultaTrabalho.TryGetValue(out Trabalho trabalho, out AvisosTrabalho _))
        {
            NomeDoTrabalho = trabalho.Nome;
        }
    }

    /// <summary>
    /// Funcção que exibe o mapa do trabalho selecionado
    /// </summary>
    private async void FuncaoMapaDoTrabalho()
    {
        // The map presenter's input type is Void, so no job identity is passed to it.
        await navigationController.PushAsync(fabricaApresentacaoMapaTrabalho.Create()).WithSync();
    }

    /// <summary>
    /// Função que exibe o relatório do trabalho selecionado
    /// </summary>
    private async void FuncaoRelatorioDoTrabalho()
    {
        // Passes the job identity as it stands at the moment of the press, which is the default
        // one if the session lookup failed.
        await navigationController.PushAsync(fabricaApresentacaoRelatorioTrabalho.Create(), identidadeTrabalho).WithSync();
    }

    /// <summary>
    /// Função que exibe a lista de alarmes do trabalho selecionado
    /// </summary>
    private async void FuncaoListaDeAlarmesDoTrabalho()
    {
        await navigationController.PushAsync(fabricaApresentacaoListaDeAlarmes.Create(), identidadeTrabalho).WithSync();
    }
}
