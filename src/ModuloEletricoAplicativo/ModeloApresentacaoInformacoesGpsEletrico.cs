/*
 * Exposes the electric-motor application controller it receives as a read-only property. It takes
 * no input and does no work when a run starts or finishes.
 */
using System.Threading.Tasks;
using Solribex.Maquina.Controladores.ModeloAplicacao.Fertil.ModeloAplicacaoControlador;
using Solribex.Presentation.View.UseCase;


namespace Solribex.Maquina.Controladores.ModeloApresentacao.Aplicativos.Fertil.ModuloEletricoAplicativo;

	public class ModeloApresentacaoInformacoesGpsEletrico : PresentationModelBase<Void, Void>
	{

		public ModeloApresentacaoInformacoesGpsEletrico(
			ModeloAplicacaoControladorFertilMotorEletrico
				modeloAplicacaoControladorFertilMotorEletrico)
		{
			ModeloAplicacaoControladorFertilMotorEletrico = modeloAplicacaoControladorFertilMotorEletrico;
		}

		public ModeloAplicacaoControladorFertilMotorEletrico ModeloAplicacaoControladorFertilMotorEletrico { get; }

		protected override Task OnRunFinishing()
		{
			return Task.CompletedTask;
		}

		protected override Task OnRunStarting(Void input)
		{
			return Task.CompletedTask;
		}
	}
