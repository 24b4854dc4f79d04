using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Windows.Input;
using Solribex.Maquina.Controladores.ModeloAplicacao.Fertil.ModeloAplicacaoControlador;
using Solribex.Maquina.Controladores.ModeloAplicacao.Fertil.Utils;
using Solribex.Maquina.Controladores.Mensagens.Configuracoes.Microcontroladores.M2.Telemetrias.RetificadoReal.ResultadoOperacao.Operacao.Lavoura.CalculosDeMapa;
using Solribex.Maquina.Mensagens.ModuloOperacao.ApontamentosAlarme.Dados;
using Solribex.Maquina.Mensagens.ModuloOperacao.ApontamentosAlarmeResumido.Dados;
using Solribex.Presentation.View.UseCase;

namespace Solribex.Maquina.Controladores.ModeloApresentacao.Aplicativos.Fertil.ModuloHidraulicoAplicativo;

/// <summary>
/// Modelo de apresentação de lista de alarmes
/// </summary>
public class ModeloApresentacaoListaDeAlarmesHidraulico : PresentationModelBase<Void, Void>
{
    #region Variaveis

    /// <SUMMARY>
    /// Variável que guarda a ordem da lista.
    /// </SUMMARY>
    private bool sortAscending;

    /// <summary>
    /// Variavel do comando NextPage
    /// </summary>
    private ICommand comandoNextPage;

    /// <summary>
    /// Variavel do comando PreviousPage
    /// </summary>
    private ICommand comandoPreviousPage;

    /// <summary>
    /// Variavel do comando FirstPage
    /// </summary>
    private ICommand comandoFirstPage;

    /// <summary>
    /// Variavel do comando LaastPage
    /// </summary>
    private ICommand comandoLastPage;

    /// <summary>
    /// Variavel para armazenar o tipo de alarme selecionado
    /// </summary>
    private string tipoDeAlarmeSelecionado;

    /// <summary>
    /// Número da página atual
    /// </summary>
    private int currentPage = 1;

    /// <summary>
    /// Lista de todos os alarmes
    /// </summary>
    private List<AlarmData> listTodasAlarmes = [];

    /// <SUMMARY>
    /// Variável que guarda o nome da coluna para ordenar.
    /// </SUMMARY>
    private string sortColumnName = string.Empty;

    /// <summary>
    /// Number of items per page.
    /// </summary>
    private readonly int itemsPerPage = 5;

    #endregion

    #region Construtores

    /// <summary>
    /// Construtor
    /// </summary>
    /// <param name="modeloAplicacaoControladorFertilMotorHidraulico">Modelo do controlador</param>
    public ModeloApresentacaoListaDeAlarmesHidraulico(ModeloAplicacaoControladorFertilMotorHidraulico modeloAplicacaoControladorFertilMotorHidraulico)
    {
        // Both the full and the summarized alarm collections feed one local list, newest first,
        // which this model pages and sorts itself.
        ModeloAplicacaoControladorFertilMotorHidraulico = modeloAplicacaoControladorFertilMotorHidraulico;

        ComandoNextPage = new Solribex.Presentation.View.SynchronizedCommand(FuncaoNextPage, Solribex.Presentation.View.SynchronizationBehavior.Ignore, true);
        ComandoPreviousPage = new Solribex.Presentation.View.SynchronizedCommand(FuncaoPreviousPage, Solribex.Presentation.View.SynchronizationBehavior.Ignore, true);
        ComandoFirstPage = new Solribex.Presentation.View.SynchronizedCommand(FuncaoFirstPage, Solribex.Presentation.View.SynchronizationBehavior.Ignore, true);
        ComandoLastPage = new Solribex.Presentation.View.SynchronizedCommand(FuncaoLastPage, Solribex.Presentation.View.SynchronizationBehavior.Ignore, true);

        ModeloAplicacaoControladorFertilMotorHidraulico.ListaApontamentoAlarmes.CollectionChanged += ListBibliotecaAlarme_CollectionChanged;
        ModeloAplicacaoControladorFertilMotorHidraulico.ListaApontamentoAlarmesResumido.CollectionChanged += ListBibliotecaAlarmeResumido_CollectionChanged;
    }

    #endregion

    #region Propriedades

    /// <summary>
    /// Lista de alarmes com paginação.
    /// </summary>
    public ObservableCollection<AlarmData> PaginacaoAlarmes { get; } = [];

    /// <summary>
    /// Comando da seta para ir para a próxima página
    /// </summary>
    public ICommand ComandoNextPage
    {
        get => comandoNextPage;
        set
        {
            if (Equals(comandoNextPage, value))
            {
                return;
            }

            comandoNextPage = value;
            OnPropertyChanged(nameof(ComandoNextPage));
        }
    }

    /// <summary>
    /// Comando da seta para ir para a página anterior
    /// </summary>
    public ICommand ComandoPreviousPage
    {
        get => comandoPreviousPage;
        set
        {
            if (Equals(comandoPreviousPage, value))
            {
                return;
            }

            comandoPreviousPage = value;
            OnPropertyChanged(nameof(ComandoPreviousPage));
        }
    }

    /// <summary>
    /// Comando do botão para ir à primeira página
    /// </summary>
    public ICommand ComandoFirstPage
    {
        get => comandoFirstPage;
        set
        {
            if (Equals(comandoFirstPage, value))
            {
                return;
            }

            comandoFirstPage = value;
            OnPropertyChanged(nameof(ComandoFirstPage));
        }
    }

    /// <summary>
    /// Comando do botão para ir à última página
    /// </summary>
    public ICommand ComandoLastPage
    {
        get => comandoLastPage;
        set
        {
            if (Equals(comandoLastPage, value))
            {
                return;
            }

            comandoLastPage = value;
            OnPropertyChanged(nameof(ComandoLastPage));
        }
    }

    /// <summary>
    /// Modelo do controlador
    /// </summary>
    public ModeloAplicacaoControladorFertilMotorHidraulico ModeloAplicacaoControladorFertilMotorHidraulico { get; }

    /// <summary>
    /// Propriedade para definir o número da página atual
    /// </summary>
    public int CurrentPage
    {
        get => currentPage;

        set
        {
            if (currentPage == value)
            {
                return;
            }

            currentPage = value;
            OnPropertyChanged(nameof(CurrentPage));
            // Every page change reloads the visible page at once. Bounds are kept by the page
            // commands and by the clamp at the end of LoadPagedItems.
            LoadPagedItems();
        }
    }

    /// <summary>
    /// Propriedade usada para implementar o funcionamento de Sort da ListView
    /// </summary>
    public string SortColumnName
    {
        get => sortColumnName;

        set
        {
            // Clicking the same column again only flips the direction and raises no
            // PropertyChanged. A different column always starts ascending.
            if (sortColumnName == value)
            {
                // Reverse the sort order if the same column is clicked again
                sortAscending = !sortAscending;

                // Sort the collection
                SortPaginacaoAlarmes();
            }
            else
            {
                sortColumnName = value;
                OnPropertyChanged(nameof(SortColumnName));

                // Reset the sort order to ascending for the new column
                sortAscending = true;

                // Sort the collection
                SortPaginacaoAlarmes();
            }
        }
    }

    /// <summary>
    /// Coleção dos tipos de alarme
    /// </summary>
    public ObservableCollection<string> TiposDeAlarme { get; } = ["---"];

    /// <summary>
    /// Propriedade para armazenar o tipo de alarme selecionado
    /// </summary>
    public string TipoDeAlarmeSelecionado
    {
        get => tipoDeAlarmeSelecionado;

        set
        {
            // The ordinal match makes the filter case sensitive against AlarmData.Name. Setting
            // this only notifies; the visible page changes on the next LoadPagedItems call.
            if (string.Equals(tipoDeAlarmeSelecionado, value, StringComparison.Ordinal))
            {
                return;
            }

            tipoDeAlarmeSelecionado = value;
            OnPropertyChanged(nameof(TipoDeAlarmeSelecionado));
        }
    }

    /// <summary>
    /// Total de páginas
    /// </summary>
    private int totalPages = 1;
    public int TotalPages
    {
        get => totalPages;

        set
        {
            if (totalPages == value)
            {
                return;
            }

            totalPages = value;
            OnPropertyChanged(nameof(TotalPages));
        }
    }

    #endregion

    #region Funções

    /// <summary>
    /// Carrega os itens
    /// </summary>
    public void LoadPagedItems()
    {
        // Example with 5 items per page: 12 alarms give ceil(12/5) = 3 pages, and page 3 skips 10
        // and shows the last 2. An empty list still reports 1 page, never 0.
        switch (TipoDeAlarmeSelecionado)
        {
            case null:
            // null and "---" (the first entry of TiposDeAlarme) both mean no filter.
            case "---":
                // Calcola il numero totale di pagine
                TotalPages = Math.Max(1, (int)Math.Ceiling((double)listTodasAlarmes.Count / itemsPerPage));

                // Skip items for previous pages, then take itemsPerPage for current page
                IEnumerable<AlarmData> pageItems = listTodasAlarmes
                    .Skip((CurrentPage - 1) * itemsPerPage)
                    .Take(itemsPerPage);

                // Aggiungi gli elementi della pagina corrente alla lista
                PaginacaoAlarmes.Clear();
                foreach (AlarmData item in pageItems)
                {
                    PaginacaoAlarmes.Add(item);
                }

                break;
            default:
                // Filtering is an exact match on Name and is materialised once, so the page count
                // and the page items come from the same snapshot.
                AlarmData[] filteredAlarms = listTodasAlarmes.Where(x => x.Name == TipoDeAlarmeSelecionado).ToArray();
                var filteredCount = filteredAlarms.Length;

                // Calcola il numero totale di pagine
                TotalPages = Math.Max(1, (int)Math.Ceiling((double)filteredCount / itemsPerPage));

                // Skip items for previous pages, then take itemsPerPage for current page
                IEnumerable<AlarmData> pagedFilteredItems = filteredAlarms
                    .Skip((CurrentPage - 1) * itemsPerPage)
                    .Take(itemsPerPage);

                // Aggiungi gli elementi della pagina corrente alla lista
                PaginacaoAlarmes.Clear();
                foreach (AlarmData item in pagedFilteredItems)
                {
                    PaginacaoAlarmes.Add(item);
                }

                break;
        }

        // The list can shrink under the current page after a Reset or a narrower filter. Assigning
        // CurrentPage re-enters this method through its setter and reloads the last page. The
        // second pass stops because CurrentPage then equals TotalPages.
        if (CurrentPage > TotalPages)
        {
            CurrentPage = TotalPages;
        }
    }

    /// <summary>
    /// Função chamada ao final da tarefa
    /// </summary>
    /// <returns>Tarefa a ser executada</returns>
    protected override Task OnRunFinishing()
    {
        return Task.CompletedTask;
    }

    /// <summary>
    /// Função chamada no início da tarefa
    /// </summary>
    /// <param name="input">Parâmetro de entrada da tarefa</param>
    /// <returns>Tarefa a ser executada</returns>
    protected override Task OnRunStarting(Void input)
    {
        return Task.CompletedTask;
    }

    /// <summary>
    /// Função usada para ordenar a lista dos alarmes
    /// </summary>
    private void SortPaginacaoAlarmes()
    {
        // With no column chosen, the list keeps arrival order, newest first. Otherwise
        // SortColumnName must name a public property of each item, because the reflected lookup is
        // dereferenced without a null check.
        if (string.IsNullOrEmpty(SortColumnName))
        {
            return;
        }

        // Ordina la lista interna
        listTodasAlarmes = sortAscending
            ? listTodasAlarmes.OrderBy(item => item.GetType().GetProperty(SortColumnName)!.GetValue(item, null)).ToList()
            : listTodasAlarmes.OrderByDescending(item => item.GetType().GetProperty(SortColumnName)!.GetValue(item, null)).ToList();

        // The whole list was reordered, not only the visible page, so every page follows the new
        // order.
        LoadPagedItems();
    }

    /// <summary>
    /// Função para ativar a lista dos alarmes quando ela muda
    /// </summary>
    /// <param name="sender">Quem enviou</param>
    /// <param name="e">Evento</param>
    private void ListBibliotecaAlarme_CollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
    {
        switch (e.Action)
        {
            case NotifyCollectionChangedAction.Add:
                // Verifica se há novos itens e adiciona ao início da lista
                if (e.NewItems != null)
                {
                    foreach (ApontamentoAlarme item in e.NewItems)
                    {
                        // Each item goes to index 0, so within one batch the last item of NewItems
                        // ends up on top. Index 0 is read right after to add the name to the
                        // filter list without duplicates. The false flag marks a full alarm, so a
                        // Reset of this source removes only these.
                        listTodasAlarmes.Insert(0, new AlarmData(item.Identidade.IdentidadeAlarme, item.Identidade.DataHora.ToDateTime(), false));

                        // Adicionando TipodeAlarme na ComboBox Tipos de Alarmes
                        if (!TiposDeAlarme.Contains(listTodasAlarmes[0].Name))
                        {
                            TiposDeAlarme.Add(listTodasAlarmes[0].Name);
                        }
                    }
                }

                break;
            // Remove, Replace and Move are ignored; entries leave the local list only on Reset.
            case NotifyCollectionChangedAction.Remove:
                break;
            case NotifyCollectionChangedAction.Replace:
                break;
            case NotifyCollectionChangedAction.Move:
                break;
            case NotifyCollectionChangedAction.Reset:
                // Both sources share one list, so a Reset here drops only the full alarms and
                // keeps the summarized ones. Names already added to TiposDeAlarme stay.
                listTodasAlarmes.RemoveAll(x => !x.AlarmeResumido);
                break;
        }

        // The page is reloaded after every event, including the ignored actions.
        LoadPagedItems();
    }

    /// <summary>
    /// Função para ativar a lista dos alarmes resumidos quando ela muda
    /// </summary>
    /// <param name="sender">Quem enviou</param>
    /// <param name="e">Evento</param>
    private void ListBibliotecaAlarmeResumido_CollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
    {
        switch (e.Action)
        {
            case NotifyCollectionChangedAction.Add:
                // Verifica se há novos itens e adiciona ao início da lista
                if (e.NewItems != null)
                {
                    foreach (ApontamentoAlarmeResumido item in e.NewItems)
                    {
                        // This works like the full-alarm handler, but the entry is flagged true,
                        // so only a Reset of the summarized source removes it.
                        listTodasAlarmes.Insert(0, new AlarmData(item.Identidade.IdentidadeAlarme, item.Identidade.DataHora.ToDateTime(), true));

                        // Adicionando TipodeAlarme na ComboBox Tipos de Alarmes
                        if (!TiposDeAlarme.Contains(listTodasAlarmes[0].Name))
                        {
                            TiposDeAlarme.Add(listTodasAlarmes[0].Name);
                        }
                    }
                }

                break;
            case NotifyCollectionChangedAction.Remove:
                break;
            case NotifyCollectionChangedAction.Replace:
                break;
            case NotifyCollectionChangedAction.Move:
                break;
            case NotifyCollectionChangedAction.Reset:
                // Only summarized entries are dropped; full alarms remain.
                listTodasAlarmes.RemoveAll(x => x.AlarmeResumido);
                break;
        }

        LoadPagedItems();
    }

    /// <summary>
    /// Implementa a função de ir para a próxima página
    /// </summary>
    private void FuncaoNextPage()
    {
        // The guards keep CurrentPage within 1..TotalPages. First and last need no guard because
        // TotalPages is never below 1.
        if (CurrentPage >= TotalPages)
        {
            return;
        }

        CurrentPage++;
    }

    /// <summary>
    /// Implementa a função de ir para a página anterior
    /// </summary>
    private void FuncaoPreviousPage()
    {
        if (CurrentPage <= 1)
        {
            return;
        }

        CurrentPage--;
    }

    /// <summary>
    /// Implementa a função de ir para a primeira página
    /// </summary>
    private void FuncaoFirstPage()
    {
        CurrentPage = 1;
    }

    /// <summary>
    /// Implementa a função de ir para a última página
    /// </summary>
    private void FuncaoLastPage()
    {
        CurrentPage = TotalPages;
    }

    #endregion
}
