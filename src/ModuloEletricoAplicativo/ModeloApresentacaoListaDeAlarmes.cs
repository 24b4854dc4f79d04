/*
 * Shows the electric-motor controller's alarm list (ListBibliotecaAlarme) one page at a time by
 * copying a slice of it into PaginacaoAlarmes, the collection a view binds to. Four commands move
 * between pages. Each one changes the zero-based CurrentPage and then calls LoadPagedItems to
 * refill the slice. Changes to the source list recompute TotalPages, but they refresh the visible
 * slice only while every alarm fits on one page. Run start and finish do no work here.
 */
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Windows.Input;
using Solribex.Framework.Aplicacao.Messaging;
using Solribex.Maquina.Controladores.ModeloAplicacao.Fertil.ModeloAplicacaoControlador;
using Solribex.Maquina.Controladores.ModeloAplicacao.Fertil.Utils;
using Solribex.Presentation.View;
using Solribex.Presentation.View.UseCase;

namespace Solribex.Maquina.Controladores.ModeloApresentacao.Aplicativos.Fertil.ModuloEletricoAplicativo;

public class ModeloApresentacaoListaDeAlarmes : PresentationModelBase<Void, Void>
{
	private readonly Bus bus;

	private ICommand comandoNextPage;

	private ICommand comandoPreviousPage;

	private ICommand comandoFirstPage;

	private ICommand comandoLastPage;

	private ObservableCollection<BibliotecaAlarme> paginacaoAlarmes;

	/// <summary>
	/// Zero-based page index into the source list; CurrentPageNumber adds 1 to it for display.
	/// </summary>
	private int currentPage;

	/// <summary>
	/// Page size, defaulting to 5; it is a divisor in the TotalPages and last-page calculations, so
	/// it must stay above zero.
	/// </summary>
	private int itemsPerPage = 5;

	private int totalPages;

	public ICommand ComandoNextPage
	{
		get
		{
			return comandoNextPage;
		}
		set
		{
			if (!object.Equals(comandoNextPage, value))
			{
				comandoNextPage = value;
				OnPropertyChanged("ComandoNextPage");
			}
		}
	}

	public ICommand ComandoPreviousPage
	{
		get
		{
			return comandoPreviousPage;
		}
		set
		{
			if (!object.Equals(comandoPreviousPage, value))
			{
				comandoPreviousPage = value;
				OnPropertyChanged("ComandoPreviousPage");
			}
		}
	}

	public ICommand ComandoFirstPage
	{
		get
		{
			return comandoFirstPage;
		}
		set
		{
			if (!object.Equals(comandoFirstPage, value))
			{
				comandoFirstPage = value;
				OnPropertyChanged("ComandoFirstPage");
			}
		}
	}

	public ICommand ComandoLastPage
	{
		get
		{
			return comandoLastPage;
		}
		set
		{
			if (!object.Equals(comandoLastPage, value))
			{
				comandoLastPage = value;
				OnPropertyChanged("ComandoLastPage");
			}
		}
	}

	public ModeloAplicacaoControladorFertilMotorEletrico ModeloAplicacaoControladorFertilMotorEletrico { get; }

	public ObservableCollection<BibliotecaAlarme> PaginacaoAlarmes
	{
		get
		{
			return paginacaoAlarmes;
		}
		private set
		{
			if (!object.Equals(paginacaoAlarmes, value))
			{
				paginacaoAlarmes = value;
				OnPropertyChanged("PaginacaoAlarmes");
			}
		}
	}

	public int CurrentPage
	{
		get
		{
			return currentPage;
		}
		set
		{
			if (currentPage != value)
			{
				currentPage = value;
				// CurrentPageNumber has no setter and is computed from CurrentPage, so its change
				// notification has to be raised here for bindings to update.
				OnPropertyChanged("CurrentPageNumber");
				OnPropertyChanged("CurrentPage");
			}
		}
	}

	public int ItemsPerPage
	{
		get
		{
			return itemsPerPage;
		}
		set
		{
			if (itemsPerPage != value)
			{
				itemsPerPage = value;
				OnPropertyChanged("ItemsPerPage");
			}
		}
	}

	public int CurrentPageNumber => CurrentPage + 1;

	public int TotalPages
	{
		get
		{
			return totalPages;
		}
		set
		{
			if (totalPages != value)
			{
				totalPages = value;
				OnPropertyChanged("TotalPages");
			}
		}
	}

	public ModeloApresentacaoListaDeAlarmes(Bus bus, ModeloAplicacaoControladorFertilMotorEletrico modeloAplicacaoControladorFertilMotorEletrico)
	{
		this.bus = bus;
		ModeloAplicacaoControladorFertilMotorEletrico = modeloAplicacaoControladorFertilMotorEletrico;
		ComandoNextPage = new SynchronizedCommand(FuncaoNextPage);
		ComandoPreviousPage = new SynchronizedCommand(FuncaoPreviousPage);
		ComandoFirstPage = new SynchronizedCommand(FuncaoFirstPage);
		ComandoLastPage = new SynchronizedCommand(FuncaoLastPage);
		CurrentPage = 0;
		// The handler only runs on later changes, so TotalPages stays 0 and the slice stays empty
		// until the source list first changes or a page command runs.
		ModeloAplicacaoControladorFertilMotorEletrico.ListBibliotecaAlarme.CollectionChanged += ListBibliotecaAlarme_CollectionChanged;
		PaginacaoAlarmes = new ObservableCollection<BibliotecaAlarme>();
	}

	public void LoadPagedItems()
	{
		// Refills the same collection instance rather than replacing it, so bound views see a
		// Clear followed by one Add per item.
		PaginacaoAlarmes.Clear();
		// For page 2 with 5 per page, this skips 10 items and takes up to 5. A page past the end
		// yields an empty slice.
		foreach (BibliotecaAlarme item in ModeloAplicacaoControladorFertilMotorEletrico.ListBibliotecaAlarme.Skip(CurrentPage * ItemsPerPage).Take(ItemsPerPage))
		{
			PaginacaoAlarmes.Add(item);
		}
	}

	protected override Task OnRunFinishing()
	{
		return Task.CompletedTask;
	}

	protected override Task OnRunStarting(Void input)
	{
		return Task.CompletedTask;
	}

	private void ListBibliotecaAlarme_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
	{
		// Ceiling division: 12 alarms at 5 per page gives (12 + 4) / 5 = 3 pages, and 0 alarms
		// gives 4 / 5 = 0 pages.
		TotalPages = (ModeloAplicacaoControladorFertilMotorEletrico.ListBibliotecaAlarme.Count + ItemsPerPage - 1) / ItemsPerPage;
		// The slice is reloaded only while all alarms fit on one page. With more alarms, the shown
		// page keeps its old items until a page command reloads it.
		if (ModeloAplicacaoControladorFertilMotorEletrico.ListBibliotecaAlarme.Count <= ItemsPerPage)
		{
			LoadPagedItems();
		}
	}

	private void FuncaoNextPage()
	{
		// Moves forward only if the next page would start inside the list: with 12 alarms, page 1
		// moves on because 10 < 12, and page 2 stays because 15 < 12 is false.
		if ((CurrentPage + 1) * ItemsPerPage < ModeloAplicacaoControladorFertilMotorEletrico.ListBibliotecaAlarme.Count)
		{
			CurrentPage++;
			LoadPagedItems();
		}
	}

	private void FuncaoPreviousPage()
	{
		if (CurrentPage > 0)
		{
			CurrentPage--;
			LoadPagedItems();
		}
	}

	private void FuncaoFirstPage()
	{
		CurrentPage = 0;
		LoadPagedItems();
	}

	private void FuncaoLastPage()
	{
		// With 12 alarms the index is 11 / 5 = 2, showing items 10 and 11. With an empty list,
		// integer division of -1 by 5 truncates to 0.
		CurrentPage = (ModeloAplicacaoControladorFertilMotorEletrico.ListBibliotecaAlarme.Count - 1) / ItemsPerPage;
		LoadPagedItems();
	}
}
