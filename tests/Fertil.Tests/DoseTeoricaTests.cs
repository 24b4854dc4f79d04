using NetTopologySuite.Features;
using NetTopologySuite.Geometries;
using NetTopologySuite.IO.Esri;
using Solribex.Infraestrutura.Dependency;
using Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloFertil.DispositivosControlando;
using Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloFertil.TiposControlador;
using Solribex.Maquina.Controladores.ModeloApresentacao.Aplicativos.Fertil.TelasGeraisDeConfiguracao;
using Solribex.Maquina.Mensagens.ModuloCapacidade.Trabalhos.Dados;
using Solribex.Maquina.Mensagens.ModuloControlador.TiposControlador.Dados;
using Solribex.Mathematics.Infraestrutura.Shapefile;
using Solribex.Presentation.View;
using Solribex.Presentation.View.UseCase;
using Void = Solribex.Void;

namespace Fertil.Tests;

public class DoseTeoricaTests
{
    private sealed class ArquivoEscolhido : OpenShapeFileDialog
    {
        public string Caminho { get; set; } = string.Empty;

        public override Task<(Stream? Shp, Stream? Dbf, Stream? Prj)> OpenShapeFileAsync() =>
            Task.FromResult<(Stream?, Stream?, Stream?)>((File.OpenRead(Caminho), File.OpenRead(Path.ChangeExtension(Caminho, ".dbf")), null));
    }

    [Fact]
    public void MapaImportadoDaOsValoresDoProdutoEMapaDeOutraFazendaEhRecusado()
    {
        var pasta = Directory.CreateTempSubdirectory();
        var fabrica = new GeometryFactory();
        string Mapa(string nome, double x, double y, params double[] doses)
        {
            var caminho = Path.Combine(pasta.FullName, nome + ".shp");
            Shapefile.WriteAllFeatures(doses.Select((dose, i) => new Feature(fabrica.CreatePolygon([new(x + i * 0.01, y), new(x + i * 0.01 + 0.001, y),
                new(x + i * 0.01 + 0.001, y + 0.001), new(x + i * 0.01, y + 0.001), new(x + i * 0.01, y)]), new AttributesTable { { "DOSE", dose } })), caminho);
            return caminho;
        }
        var arquivo = new ArquivoEscolhido { Caminho = Mapa("talhao", -47, -22, 100, 300) };
        var longe = Mapa("longe", -40, -10, 50);

        var ambiente = new Ambiente();
        var composicao = ambiente.Composicao;
        var dispositivo = composicao.Registro.IdentidadeDispositivo;
        var entrada = Tuple.Create(RepositorioDispositivoControlandoFertil.Identidade(dispositivo, IdentidadeTipoControladorFertil.Hidraulico).IdentidadeTipoControlador,
            new IdentidadeTrabalho(dispositivo, 1));
        ModeloApresentacaoConfiguracaoDoseTeorica Abrir() => ambiente.Rodar<ModeloApresentacaoConfiguracaoDoseTeorica, Tuple<IdentidadeTipoControlador, IdentidadeTrabalho>, Void?>(
            new(composicao.Bus, ambiente.Dialogo, composicao.Navegacao, composicao.Contexto, arquivo,
                composicao.Container.Resolve<Factory<PresenterBase<ModeloApresentacaoDoseTeoricaMapa, ModeloApresentacaoConfiguracaoProduto[], Void?>>>()), entrada);

        var doses = Abrir();
        doses.Produto1.ColumnaSelecionadaMapaProduto = "DOSE";
        doses.Produto1.Dose = 150;
        ambiente.Pressionar(doses.ComandoImportarMapaProduto, "1");
        Assert.Equal((100f, 300f, 200f), (doses.Produto1.MinimaProduto, doses.Produto1.MaximaProduto, doses.Produto1.MediaProduto));

        arquivo.Caminho = longe;
        ambiente.Pressionar(doses.ComandoImportarMapaProduto, "2");
        Assert.Null(doses.Produto2.InformacaoShapePoligono);
        Assert.Contains("fazendas", Assert.Single(ambiente.Dialogo.Mensagens));

        ambiente.Pressionar(doses.ComandoSalvar);
        pasta.Delete(true);
        ambiente.Pressionar(doses.ComandoVoltar);
        var recarregada = Abrir();
        Assert.Equal(150f, recarregada.Produto1.Dose);
        Assert.Equal([100f, 300f], recarregada.Produto1.InformacaoShapePoligono.Poligonos.Select(p => p.Coluna1));
        Assert.Null(recarregada.Produto2.InformacaoShapePoligono);
    }
}
