/*
 * Shows a paged, filterable and sortable list of alarm records for a work item on a device.
 * OnRunStarting asks the bus for the device session and loads full and summarized alarm records
 * into one list sorted newest first. It also derives a second list holding only the alarms of the
 * current work session. EscolhaGeral picks which list is shown, TipoDeAlarmeSelecionado filters it
 * by alarm name, and the paging commands and SortColumnName rebuild PaginacaoAlarmes from the
 * chosen list. Bus notifications for new alarms are applied to both lists on the synchronization
 * context. Those bus subscriptions are released on Dispose.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Solribex.Framework.Aplicacao.Messaging;
using Solribex.Maquina.Cadastro.DominioCapacidade.Mensagens.ModuloCapacidade.Dispositivos;
using Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloBase.TiposAplicacao;
using Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloFertil.Sensores;
using Solribex.Maquina.Cadastro.DominioOperacao.Mensagens.ApontamentosAlarme;
using Solribex.Maquina.Cadastro.DominioOperacao.Mensagens.ApontamentosAlarmeResumido;
using Solribex.Maquina.Controladores.ModeloAplicacao.Fertil.Resources;
using Solribex.Maquina.Controladores.ModeloAplicacao.Fertil.Utils;
using Solribex.Maquina.Controladores.Mensagens.Fertil.TelasGeraisConfiguracao;
using Solribex.Maquina.Mensagens.ModuloCapacidade.Trabalhos.Dados;
using Solribex.Maquina.Mensagens.ModuloCapacidade.TrabalhosPorAplicacao.Dados;
using Solribex.Maquina.Mensagens.ModuloControlador.TiposAplicacao.Dados;
using Solribex.Maquina.Mensagens.ModuloOperacao.ApontamentosAlarme;
using Solribex.Maquina.Mensagens.ModuloOperacao.SessoesDeTrabalho.Dados;
using Solribex.Maquina.Mensagens.ModuloOperacao.SessoesDoDispositivo;
using Solribex.Maquina.Mensagens.ModuloOperacao.SessoesDoDispositivo.Dados;
using Solribex.Maquina.Mensagens.ModuloOperacao.ApontamentosAlarmeResumido;
using Solribex.Dominio.Mensagens.ModuloCapacidade.Dados;
using Solribex.Presentation.View;
using Solribex.Presentation.View.UseCase;
using Solribex.Threading;

namespace Solribex.Maquina.Controladores.ModeloApresentacao.Aplicativos.Fertil.TelasGeraisDeConfiguracao;

public class ModeloApresentacaoListaDeAlarmes : PresentationModelBase<IdentidadeTrabalho, Solribex.Void>
{
    private readonly Bus bus;
    private readonly SynchronizationContext synchronizationContext;
    private readonly NavigationController navigationController;
    /// <summary>
    /// Holds the bus subscriptions created by the latest OnRunStarting; Dispose releases them.
    /// </summary>
    private Solribex.DisposableContainer disposable;

    public ModeloApresentacaoListaDeAlarmes(Bus bus, SynchronizationContext synchronizationContext, NavigationController navigationController)
    {
        this.bus = bus;
        this.synchronizationContext = synchronizationContext;
        this.navigationController = navigationController;
        
        // Every command just changes a property or navigates; page changes reach the lists through
        // the CurrentPage setter.
        ComandoNextPage = new SynchronizedCommand(FuncaoNextPage);
        ComandoPreviousPage = new SynchronizedCommand(FuncaoPreviousPage);
        ComandoFirstPage = new SynchronizedCommand(FuncaoFirstPage);
        ComandoLastPage = new SynchronizedCommand(FuncaoLastPage);
        ComandoVoltar = new SynchronizedCommand(FuncaoComandoVoltar);
    }

    /// <summary>
    /// Page size used by both loaders: 12 alarms give Math.Ceiling(12 / 5.0) = 3 pages.
    /// </summary>
    private readonly int itemsPerPage = 5;
    /// <summary>
    /// "---" is the no-filter entry and matches both the initial TipoDeAlarmeSelecionado and the
    /// case label in the loaders; alarm names found later are appended once each and never removed.
    /// </summary>
    public ObservableCollection<string> TiposDeAlarme { get; } = new()
    {
        "---"
    };

    private int currentPage = 1;
    /// <summary>
    /// The two report choices that EscolhaGeral is compared against; any other value, including the
    /// initial empty string, makes every reload branch do nothing.
    /// </summary>
    public ObservableCollection<string> ListaGeral { get; } = new()
    {
        StringsFertil.ApresentacaoRelatorioSessaoAtual,
        StringsFertil.ApresentacaoRelatorioGeral
    };
    
    /// <summary>
    /// sortColumnName remembers the column of the last sort so a repeated choice can flip
    /// direction, while sortColumn is the backing field of SortColumnName.
    /// </summary>
    private string sortColumnName = string.Empty;
    private string sortColumn = string.Empty;
    
    public ObservableCollection<AlarmData> PaginacaoAlarmes { get; } = new();
    
    /// <summary>
    /// Alarms of the whole work item from both queries, newest first after loading; new
    /// notifications are inserted at index 0.
    /// </summary>
    private List<AlarmData> listTodasAlarmes = new();
    /// <summary>
    /// Work session taken as current in ObterAlarmes; notifications are added to
    /// listaTodosAlarmesAtual only when they carry this session.
    /// </summary>
    private IdentidadeSessaoDeTrabalho identidadeSessaoDeTrabalho = new();
    /// <summary>
    /// Subset of listTodasAlarmes belonging to identidadeSessaoDeTrabalho, used when the
    /// current-session report is chosen.
    /// </summary>
    private List<AlarmData> listaTodosAlarmesAtual = new();
    private IdentidadeDispositivo idDispositivo = new ();

    private ICommand comandoNextPage;
    public ICommand ComandoNextPage
    {
        get => comandoNextPage;
        set
        {
            if (Equals(comandoNextPage, value))
                return;

            comandoNextPage = value;
            OnPropertyChanged(nameof(ComandoNextPage));
        }
    }

    private ICommand comandoPreviousPage;
    public ICommand ComandoPreviousPage
    {
        get => comandoPreviousPage;
        set
        {
            if (Equals(comandoPreviousPage, value))
                return;

            comandoPreviousPage = value;
            OnPropertyChanged(nameof(ComandoPreviousPage));
        }
    }

    private ICommand comandoFirstPage;
    public ICommand ComandoFirstPage
    {
        get => comandoFirstPage;
        set
        {
            if (Equals(comandoFirstPage, value))
                return;

            comandoFirstPage = value;
            OnPropertyChanged(nameof(ComandoFirstPage));
        }
    }

    private ICommand comandoLastPage;
    public ICommand ComandoLastPage
    {
        get => comandoLastPage;
        set
        {
            if (Equals(comandoLastPage, value))
                return;

            comandoLastPage = value;
            OnPropertyChanged(nameof(ComandoLastPage));
        }
    }
    
    private ICommand comandoVoltar;
    public ICommand ComandoVoltar
    {
        get => comandoVoltar;
        set
        {
            if (Equals(comandoVoltar, value))
                return;

            comandoVoltar = value;
            OnPropertyChanged(nameof(ComandoVoltar));
        }
    }

    /// <summary>
    /// The page is rebuilt before the change is announced, so bindings that react to CurrentPage
    /// see the new PaginacaoAlarmes.
    /// </summary>
    public int CurrentPage
    {
        get => currentPage;
        set
        {
            if (currentPage == value)
                return;

            currentPage = value;
            OnCurrentPageChanged();
            OnPropertyChanged(nameof(CurrentPage));
        }
    }

    /// <summary>
    /// OnSortColumnNameChanged still runs when the same column is set again, which is what lets a
    /// second choice of a column reverse its order; only a real change raises PropertyChanged.
    /// </summary>
    [PropertyChanged.DoNotCheckEquality]
    public string SortColumnName
    {
        get => sortColumn;
        set
        {
            if (string.Equals(sortColumn, value, StringComparison.Ordinal))
            {
                OnSortColumnNameChanged();
                return;
            }

            sortColumn = value;
            OnSortColumnNameChanged();
            OnPropertyChanged(nameof(SortColumnName));
        }
    }
    private string tipoDeAlarmeSelecionado = "---";
    /// <summary>
    /// A new name rebuilds the shown list through OnTipoDeAlarmeSelecionadoChanged, which then goes
    /// back to page 1.
    /// </summary>
    public string TipoDeAlarmeSelecionado
    {
        get => tipoDeAlarmeSelecionado;
        set
        {
            if (string.Equals(tipoDeAlarmeSelecionado, value, StringComparison.Ordinal))
                return;

            tipoDeAlarmeSelecionado = value;
            OnTipoDeAlarmeSelecionadoChanged();
            OnPropertyChanged(nameof(TipoDeAlarmeSelecionado));
        }
    }
    private int totalPages = 1;
    /// <summary>
    /// Written only by the loaders, which never let it drop below 1; FuncaoNextPage and
    /// FuncaoLastPage read it as the upper bound.
    /// </summary>
    public int TotalPages
    {
        get => totalPages;
        set
        {
            if (totalPages == value)
                return;

            totalPages = value;
            OnPropertyChanged(nameof(TotalPages));
        }
    }

    private string escolhaGeral = string.Empty;
    /// <summary>
    /// Switching report reloads from the matching list and returns to page 1.
    /// </summary>
    public string EscolhaGeral
    {
        get => escolhaGeral;
        set
        {
            if (string.Equals(escolhaGeral, value, StringComparison.Ordinal))
                return;

            escolhaGeral = value;
            OnEscolhaGeralChanged();
            OnPropertyChanged(nameof(EscolhaGeral));
        }
    }

    /// <summary>
    /// Pages listTodasAlarmes. With "---" every alarm counts, otherwise only those whose Name
    /// equals the selection. TotalPages is recomputed first, then page CurrentPage is copied into
    /// PaginacaoAlarmes. Example: 12 alarms, page 3 skips (3 - 1) * 5 = 10 and takes the last 2.
    /// With no alarms TotalPages stays 1 and the page is empty. CurrentPage is not changed here, so
    /// a page number beyond the new total yields an empty page.
    /// </summary>
    public void LoadPagedItems()
    {
        switch (TipoDeAlarmeSelecionado)
        {
            case "---":

                TotalPages = Math.Max(1, (int)Math.Ceiling(listTodasAlarmes.Count / (double)itemsPerPage));
                
                var itemsForPage1 = listTodasAlarmes
                    .Skip((CurrentPage - 1) * itemsPerPage)
                    .Take(itemsPerPage);
                
                PaginacaoAlarmes.Clear();
                foreach (var item in itemsForPage1)
                {
                    PaginacaoAlarmes.Add(item);
                }
                
                break;
            default:
                
                // The filter is materialized so its length can drive TotalPages and the same array
                // can then be paged.
                var todosAlarmes = listTodasAlarmes.AsEnumerable()
                    .Where(x => x.Name == TipoDeAlarmeSelecionado).ToArray();
                
                TotalPages = Math.Max(1, (int)Math.Ceiling(todosAlarmes.Length / (double)itemsPerPage));
                
                var itemsForPage2 = todosAlarmes
                    .Skip((CurrentPage - 1) * itemsPerPage)
                    .Take(itemsPerPage);
                
                PaginacaoAlarmes.Clear();
                foreach (var item in itemsForPage2)
                {
                    PaginacaoAlarmes.Add(item);
                }
                
                break;
        }
    }
    /// <summary>
    /// Same paging and filtering as LoadPagedItems, applied to listaTodosAlarmesAtual.
    /// </summary>
    public void LoadPagedItemsAtual()
    {
        switch (TipoDeAlarmeSelecionado)
        {
            case "---":

                TotalPages = Math.Max(1, (int)Math.Ceiling(listaTodosAlarmesAtual.Count / (double)itemsPerPage));
                
                var itemsForPage1 = listaTodosAlarmesAtual
                    .Skip((CurrentPage - 1) * itemsPerPage)
                    .Take(itemsPerPage);
                
                PaginacaoAlarmes.Clear();
                foreach (var item in itemsForPage1)
                {
                    PaginacaoAlarmes.Add(item);
                }
                
                break;
            default:

                var todosAlarmes = listaTodosAlarmesAtual.AsEnumerable()
                    .Where(x => x.Name == TipoDeAlarmeSelecionado).ToArray();
                
                TotalPages = Math.Max(1, (int)Math.Ceiling(todosAlarmes.Length / (double)itemsPerPage));
                
                var itemsForPage2 = todosAlarmes
                    .Skip((CurrentPage - 1) * itemsPerPage)
                    .Take(itemsPerPage);
                
                PaginacaoAlarmes.Clear();
                foreach (var item in itemsForPage2)
                {
                    PaginacaoAlarmes.Add(item);
                }
                
                break;
        }
    }
        
    /// <summary>
    /// Disposing the container ends both bus subscriptions, so notifications stop updating this
    /// model.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        base.Dispose(disposing);

        disposable?.Dispose();
    }

    /// <summary>
    /// Loads data only when the device session has a work item. Otherwise the lists stay empty, no
    /// subscriptions are made and EscolhaGeral stays empty. The alarm queries use the input work
    /// item, not the session's.
    /// </summary>
    protected override async Task OnRunStarting(IdentidadeTrabalho input)
    {
        var consultaSessao = await bus.Send(new ObterSessaoDoDispositivo()).WithSync();
        if (consultaSessao.TryGetValue(out var sessaoDoDispositivo, out var avisos))
        {
            if (sessaoDoDispositivo.Comando.IdentidadeTrabalho != null)
            {
                idDispositivo = sessaoDoDispositivo.Identidade.IdentidadeDispositivo;
                await ObterAlarmes(idDispositivo,
                    input,FabricaIdentidadeTipoAplicacao.Fertil).WithSync();
                LoadPagedItems();
                // Setting the general report fires OnEscolhaGeralChanged, which reloads and resets
                // CurrentPage to 1.
                EscolhaGeral = StringsFertil.ApresentacaoRelatorioGeral;
                var disposableContainer = new Solribex.DisposableContainer();
                disposableContainer.Add(
                    this.bus.RegisterEventHandler<ApontamentoAlarmeAlterada<SensoresFertil>>(
                        new TransientEventMessageHandler<ApontamentoAlarmeAlterada<SensoresFertil>>(
                            FuncaoEventoApontamentoAlarmeAlterada)));
                disposableContainer.Add(
                    this.bus.RegisterEventHandler<ApontamentoAlarmeResumidoAlterada<SensoresFertil>>(
                        new TransientEventMessageHandler<ApontamentoAlarmeResumidoAlterada<SensoresFertil>>(
                            FuncaoEventoApontamentoAlarmeResumidoAlterada)));
                // Any earlier subscriptions are released before being replaced, so a repeated run
                // does not leave duplicate handlers on the bus.
                this.disposable?.Dispose();
                this.disposable = disposableContainer;
            }
        }
        
    }

    /// <summary>
    /// Reloads from the list that matches the chosen report; with no matching report,
    /// PaginacaoAlarmes is left as it is.
    /// </summary>
    private void OnCurrentPageChanged()
    {
        if(EscolhaGeral == StringsFertil.ApresentacaoRelatorioGeral) 
            LoadPagedItems();
        else if (EscolhaGeral == StringsFertil.ApresentacaoRelatorioSessaoAtual) 
            LoadPagedItemsAtual();
    }
    
    /// <summary>
    /// Fills listTodasAlarmes from the full-alarm query, then the summary query, passing 0 and
    /// Int32.MaxValue to each. A failed query simply adds nothing. The list is then sorted newest
    /// first and the current-session list is derived from it.
    /// </summary>
    private async Task ObterAlarmes(IdentidadeDispositivo identidadeDispositivo, IdentidadeTrabalho identidadeTrabalho, 
        IdentidadeTipoAplicacao identidadeTipoAplicacao)
    {
        // Only the combined list is cleared; TiposDeAlarme keeps names from earlier loads.
        listTodasAlarmes.Clear();
        var comandoObterTodosAlarmes =
            new ObterTodasApontamentosAlarmePorTrabalhoPorAplicacao(identidadeDispositivo, 
                new IdentidadeTrabalhoPorAplicacao(identidadeTrabalho, identidadeTipoAplicacao), 0, Int32.MaxValue, false);
        var retornoObterTodosAlarmes = await bus.Send(comandoObterTodosAlarmes).WithSync();

        if (retornoObterTodosAlarmes.TryGetValue(out var alarmes, out var avisosApontamento))
        {
            if (alarmes.Itens.Length > 0)
            {
                foreach (var apontamentoAlarme in alarmes.Itens)
                {
                    // The third AlarmData argument is false for full records and true for
                    // summarized ones, both here and in the notification handlers.
                    listTodasAlarmes.Add(new AlarmData(apontamentoAlarme.Identidade.IdentidadeAlarme,
                        apontamentoAlarme.Identidade.DataHora.ToDateTime(), false, 
                        apontamentoAlarme.IdentidadeSessao));
                    if (!TiposDeAlarme.Contains(listTodasAlarmes[^1].Name))
                    {
                        TiposDeAlarme.Add(listTodasAlarmes[^1].Name);
                    }
                }
            }
        }
        
        var comandoObterTodosAlarmesResumidos =
            new ObterTodasApontamentosAlarmeResumidoPorTrabalhoPorAplicacao(identidadeDispositivo, 
                new IdentidadeTrabalhoPorAplicacao(identidadeTrabalho, identidadeTipoAplicacao), 0, Int32.MaxValue, false);
        var retornoObterTodosAlarmesResumidos = await bus.Send(comandoObterTodosAlarmesResumidos).WithSync();

        if (retornoObterTodosAlarmesResumidos.TryGetValue(out var alarmesResumidos, out var avisosApontamentoResumido))
        {
            if (alarmesResumidos.Itens.Length > 0)
            {
                foreach (var apontamentoAlarmeResumido in alarmesResumidos.Itens)
                {
                    listTodasAlarmes.Add(new AlarmData(apontamentoAlarmeResumido.Identidade.IdentidadeAlarme,
                        apontamentoAlarmeResumido.Identidade.DataHora.ToDateTime(), true,
                        apontamentoAlarmeResumido.IdentidadeSessao));
                    if (!TiposDeAlarme.Contains(listTodasAlarmes[^1].Name))
                    {
                        TiposDeAlarme.Add(listTodasAlarmes[^1].Name);
                    }
                }
            }
        }
        // The sort key is the parsed date and time, so full and summarized records interleave
        // chronologically.
        listTodasAlarmes = listTodasAlarmes.OrderByDescending(ParseDateTime).ToList();
        // Because the list is newest first, First returns the session of the most recent alarm on
        // the device. If no alarm matches, identidadeSessaoDeTrabalho keeps its previous value.
        if (listTodasAlarmes.Any(x => x.IdentidadeSessaoDeTrabalho.
            IdentidadeDispositivoAplicando.IdentidadeDispositivo == idDispositivo))
            identidadeSessaoDeTrabalho = listTodasAlarmes.First(x => x.IdentidadeSessaoDeTrabalho.
                IdentidadeDispositivoAplicando.IdentidadeDispositivo == idDispositivo).IdentidadeSessaoDeTrabalho;
        // Rebuilt from the sorted list, so it is also newest first.
        listaTodosAlarmesAtual = listTodasAlarmes
            .Where(x => x.IdentidadeSessaoDeTrabalho == identidadeSessaoDeTrabalho).ToList();
    }

    /// <summary>
    /// Reads Date as day/month/year and Time as hours:minutes:seconds, each part parsed as an
    /// integer. "08:05:30" gives 8, 5 and 30. Missing parts or non-numeric parts throw.
    /// </summary>
    private DateTime ParseDateTime(AlarmData alarm)
    {
        var dateParts = alarm.Date.Split('/');
        var timeParts = alarm.Time.Split(':');
        return new DateTime(
            int.Parse(dateParts[2], System.Globalization.CultureInfo.CurrentCulture), 
            int.Parse(dateParts[1], System.Globalization.CultureInfo.CurrentCulture), 
            int.Parse(dateParts[0], System.Globalization.CultureInfo.CurrentCulture), 
            int.Parse(timeParts[0], System.Globalization.CultureInfo.CurrentCulture), 
            int.Parse(timeParts[1], System.Globalization.CultureInfo.CurrentCulture), 
            int.Parse(timeParts[2], System.Globalization.CultureInfo.CurrentCulture));
    }

    /// <summary>
    /// Does nothing until a column has been chosen. Otherwise it reorders both lists by the same
    /// column and direction and redraws the current page, leaving CurrentPage as it is.
    /// </summary>
    private void SortPaginacaoAlarmes()
    {
        if (string.IsNullOrEmpty(SortColumnName))
            return;
            
        // The column is read by reflection, so SortColumnName must be a public property of the
        // item type, and its values must be comparable to each other.
        listTodasAlarmes = sortAscending
            ? listTodasAlarmes.OrderBy(item => item.GetType().GetProperty(SortColumnName).GetValue(item, null)).ToList()
            : listTodasAlarmes.OrderByDescending(item => item.GetType().GetProperty(SortColumnName).GetValue(item, null)).ToList();
        listaTodosAlarmesAtual = sortAscending
            ? listaTodosAlarmesAtual.OrderBy(item => item.GetType().GetProperty(SortColumnName).GetValue(item, null)).ToList()
            : listaTodosAlarmesAtual.OrderByDescending(item => item.GetType().GetProperty(SortColumnName).GetValue(item, null)).ToList();

        if(EscolhaGeral == StringsFertil.ApresentacaoRelatorioGeral) 
            LoadPagedItems();
        else if (EscolhaGeral == StringsFertil.ApresentacaoRelatorioSessaoAtual) 
            LoadPagedItemsAtual();
    }
    
    /// <summary>
    /// Adds a newly reported full alarm at the top of the lists and redraws the current page
    /// without changing the page number.
    /// </summary>
    private async Task FuncaoEventoApontamentoAlarmeAlterada(
        ApontamentoAlarmeAlterada<SensoresFertil> notification, CancellationToken cancellationToken)
    {
        // Resumes on the synchronizationContext from the constructor before any list or bound
        // collection is touched.
        await ContextSwitcher
            .SwitchTo(synchronizationContext);

        listTodasAlarmes.Insert(0, new AlarmData(notification.ApontamentoAlarme.Identidade.IdentidadeAlarme,
            notification.ApontamentoAlarme.Identidade.DataHora.ToDateTime(),false,
            notification.ApontamentoAlarme.IdentidadeSessaoDeTrabalho));
        
        // A separate AlarmData is built for the current-session list, added only when the
        // notification's session equals the one chosen at load time.
        if (identidadeSessaoDeTrabalho == notification.ApontamentoAlarme.IdentidadeSessaoDeTrabalho)
            listaTodosAlarmesAtual.Insert(0, new AlarmData(notification.ApontamentoAlarme.Identidade.IdentidadeAlarme,
                notification.ApontamentoAlarme.Identidade.DataHora.ToDateTime(),false,
                notification.ApontamentoAlarme.IdentidadeSessaoDeTrabalho));
        
        // Index 0 is the record just inserted, so its name is registered as a filter option if
        // new.
        if(!TiposDeAlarme.Contains(listTodasAlarmes[0].Name))
        {
            TiposDeAlarme.Add(listTodasAlarmes[0].Name);
        }

        if(EscolhaGeral == StringsFertil.ApresentacaoRelatorioGeral) 
            LoadPagedItems();
        else if (EscolhaGeral == StringsFertil.ApresentacaoRelatorioSessaoAtual) 
            LoadPagedItemsAtual();
    }
    
    /// <summary>
    /// Same flow as FuncaoEventoApontamentoAlarmeAlterada for a summarized alarm, with the flag set
    /// to true.
    /// </summary>
    private async Task FuncaoEventoApontamentoAlarmeResumidoAlterada(
        ApontamentoAlarmeResumidoAlterada<SensoresFertil> notification, CancellationToken cancellationToken)
    {
        await ContextSwitcher
            .SwitchTo(synchronizationContext);

        listTodasAlarmes.Insert(0, new AlarmData(notification.ApontamentoAlarmeResumido.Identidade.IdentidadeAlarme,
            notification.ApontamentoAlarmeResumido.Identidade.DataHora.ToDateTime(),true,
            notification.ApontamentoAlarmeResumido.IdentidadeSessaoDeTrabalho));
        
        if (identidadeSessaoDeTrabalho == notification.ApontamentoAlarmeResumido.IdentidadeSessaoDeTrabalho)
            listaTodosAlarmesAtual.Insert(0, new AlarmData(notification.ApontamentoAlarmeResumido.Identidade.IdentidadeAlarme,
                notification.ApontamentoAlarmeResumido.Identidade.DataHora.ToDateTime(),true,
                notification.ApontamentoAlarmeResumido.IdentidadeSessaoDeTrabalho));
        
        if(!TiposDeAlarme.Contains(listTodasAlarmes[0].Name))
        {
            TiposDeAlarme.Add(listTodasAlarmes[0].Name);
        }

        if(EscolhaGeral == StringsFertil.ApresentacaoRelatorioGeral) 
            LoadPagedItems();
        else if (EscolhaGeral == StringsFertil.ApresentacaoRelatorioSessaoAtual) 
            LoadPagedItemsAtual();
    }
    
    /// <summary>
    /// Moves one page forward only while below TotalPages; the CurrentPage setter performs the
    /// reload.
    /// </summary>
    private void FuncaoNextPage()
    {
        if (CurrentPage < TotalPages)
        {
            CurrentPage++;
        }
    }

    /// <summary>
    /// Stops at page 1, so the page number never goes below 1 through this command.
    /// </summary>
    private void FuncaoPreviousPage()
    {
        if (CurrentPage > 1)
        {
            CurrentPage--;
        }
    }

    private void FuncaoFirstPage()
    {
        CurrentPage = 1;
    }

    /// <summary>
    /// TotalPages is at least 1, so this always lands on a valid page number.
    /// </summary>
    private void FuncaoLastPage()
    {
        CurrentPage = TotalPages;
    }
    
    /// <summary>
    /// Reloads, then resets to page 1. If CurrentPage was already 1, the setter returns early and
    /// the first reload stands. Otherwise the setter triggers a second reload of page 1.
    /// </summary>
    private void OnEscolhaGeralChanged()
    {
        if(EscolhaGeral == StringsFertil.ApresentacaoRelatorioGeral) 
            LoadPagedItems();
        else if (EscolhaGeral == StringsFertil.ApresentacaoRelatorioSessaoAtual)
            LoadPagedItemsAtual();
        CurrentPage = 1;
    }
    
    /// <summary>
    /// Same reload-then-reset order as OnEscolhaGeralChanged, so a filter never keeps a page number
    /// from the previous filter.
    /// </summary>
    private void OnTipoDeAlarmeSelecionadoChanged()
    {
        if(EscolhaGeral == StringsFertil.ApresentacaoRelatorioGeral) 
            LoadPagedItems();
        else if(EscolhaGeral == StringsFertil.ApresentacaoRelatorioSessaoAtual)
            LoadPagedItemsAtual();
        CurrentPage = 1;
    }
    
    private bool sortAscending;
    /// <summary>
    /// Choosing the column that was sorted last reverses the direction. Choosing a new column
    /// remembers it and sorts ascending. Example: picking "Name" sorts ascending, and picking
    /// "Name" again sorts descending.
    /// </summary>
    private void OnSortColumnNameChanged()
    {
        if (sortColumnName == SortColumnName)
        {
            sortAscending = !sortAscending;
            SortPaginacaoAlarmes();
        }
        else 
        {
            sortColumnName = SortColumnName;
            sortAscending = true;
            SortPaginacaoAlarmes();
        }
    }
    
    /// <summary>
    /// Removes this presentation model from the navigation stack.
    /// </summary>
    private async Task FuncaoComandoVoltar()
    {
        await navigationController.PopAsync(this).WithSync();
    }
}
