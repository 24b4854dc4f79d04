/*
 * Checks the theoretical-dose screen for the hydraulic controller against shapefiles written on
 * the fly. An injected file dialog returns whichever shapefile its Caminho currently points to, so
 * one screen can import a different file for each product. The test checks the statistics of the
 * chosen column, the rejection of a distant map, paging through products on the map screen, and
 * that saved maps are reloaded after their files are deleted.
 */
using NetTopologySuite.Features;
using NetTopologySuite.Geometries;
using NetTopologySuite.IO.Esri;
using Solribex.Mapa.Mensagens.Mapas.Dados;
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
    /// <summary>
    /// Opens the .shp at Caminho and the .dbf beside it. It returns no .prj stream.
    /// </summary>
    private sealed class ArquivoEscolhido : OpenShapeFileDialog
    {
        public string Caminho { get; set; } = string.Empty;

        public override Task<(Stream? Shp, Stream? Dbf, Stream? Prj)> OpenShapeFileAsync() =>
            Task.FromResult<(Stream?, Stream?, Stream?)>((File.OpenRead(Caminho), File.OpenRead(Path.ChangeExtension(Caminho, ".dbf")), null));
    }

    /// <summary>
    /// Empty map implementation that is assigned to the map screen before its items are awaited.
    /// </summary>
    private sealed class Mapa3D : IMapa3DLight;

    [Fact]
    public void MapaImportadoDaOsValoresDaColunaEscolhidaMapaDeOutraFazendaEhRecusadoEOMapaMostraCadaProduto()
    {
        var pasta = Directory.CreateTempSubdirectory();
        var fabrica = new GeometryFactory();
        // Writes one 0.001-degree square per dose, each 0.01 degrees further east, with FAIXA set
        // to the index and DOSE set to the dose. For example, "talhao" gets squares at -47 and
        // -46.99 with doses 100 and 300.
        string Mapa(string nome, double x, double y, params double[] doses)
        {
            var caminho = Path.Combine(pasta.FullName, nome + ".shp");
            Shapefile.WriteAllFeatures(doses.Select((dose, i) => new Feature(fabrica.CreatePolygon([new(x + i * 0.01, y), new(x + i * 0.01 + 0.001, y),
                new(x + i * 0.01 + 0.001, y + 0.001), new(x + i * 0.01, y + 0.001), new(x + i * 0.01, y)]), new AttributesTable { { "FAIXA", (double)i }, { "DOSE", dose } })), caminho);
            return caminho;
        }
        var arquivo = new ArquivoEscolhido { Caminho = Mapa("talhao", -47, -22, 100, 300) };
        var vizinho = Mapa("vizinho", -47.001, -22, 40, 60);
        // "vizinho" starts 0.001 degrees west of "talhao", while "longe" lies about seven degrees
        // of longitude away. Only "longe" is expected to be refused.
        var longe = Mapa("longe", -40, -10, 50);

        var ambiente = new Ambiente();
        var composicao = ambiente.Composicao;
        var dispositivo = composicao.Registro.IdentidadeDispositivo;
        var entrada = Tuple.Create(RepositorioDispositivoControlandoFertil.Identidade(dispositivo, IdentidadeTipoControladorFertil.Hidraulico).IdentidadeTipoControlador,
            new IdentidadeTrabalho(dispositivo, 1));
        // Runs a new dose screen for the hydraulic controller and job 1 each time. The map screen
        // is created lazily through the nested factory.
        ModeloApresentacaoConfiguracaoDoseTeorica Abrir() => ambiente.Rodar<ModeloApresentacaoConfiguracaoDoseTeorica, Tuple<IdentidadeTipoControlador, IdentidadeTrabalho>, Void?>(
            new(composicao.Bus, ambiente.Dialogo, composicao.Navegacao, composicao.Contexto, arquivo,
                new(() => new(() => new ModeloApresentacaoDoseTeoricaMapa(composicao.Bus, composicao.Navegacao, composicao.Contexto, ambiente.Dialogo)))), entrada);

        var doses = Abrir();
        doses.Produto1.Dose = 150;
        ambiente.Pressionar(doses.ComandoImportarMapaProduto, "1");
        // Both FAIXA and DOSE are written, but only DOSE is expected among the offered columns.
        Assert.Equal(["DOSE"], doses.Produto1.ColumnasMapaProduto);
        doses.Produto1.ColumnaSelecionadaMapaProduto = "DOSE";
        // Doses 100 and 300 give a minimum of 100, a maximum of 300 and a mean of 200.
        Assert.Equal((100f, 300f, 200f), (doses.Produto1.MinimaProduto, doses.Produto1.MaximaProduto, doses.Produto1.MediaProduto));

        arquivo.Caminho = vizinho;
        ambiente.Pressionar(doses.ComandoImportarMapaProduto, "2");
        doses.Produto2.ColumnaSelecionadaMapaProduto = "DOSE";
        arquivo.Caminho = longe;
        ambiente.Pressionar(doses.ComandoImportarMapaProduto, "3");
        Assert.Null(doses.Produto3.InformacaoShapePoligono);
        // The distant map leaves product 3 without polygons. It produces the only recorded dialog,
        // whose text contains "fazendas".
        Assert.Contains("fazendas", Assert.Single(ambiente.Dialogo.Mensagens));

        ambiente.Pressionar(doses.ComandoNavegarMapa);
        ambiente.Pressionar(ambiente.Tela<ModeloApresentacaoDoseTeoricaMapa>().ComandoVoltar);
        Assert.Same(doses, ambiente.Topo);
        ambiente.Pressionar(doses.ComandoNavegarMapa);
        var mapa = ambiente.Tela<ModeloApresentacaoDoseTeoricaMapa>();
        mapa.Mapa3DInterface = new Mapa3D();
        // Five legend items, starting at 100, are expected for product 1. ComandoProximo then
        // switches the map to product 2, whose range runs from 40 to 60.
        ambiente.AguardarAte(() => mapa.Items.Count == 5 && mapa.Items[0].RangeStart == 100);
        Assert.Equal((100f, 300f), (mapa.MinimaProduto, mapa.MaximaProduto));
        ambiente.Pressionar(mapa.ComandoProximo);
        ambiente.AguardarAte(() => mapa.Items[0].RangeStart == 40);
        Assert.Equal((40f, 60f), (mapa.MinimaProduto, mapa.MaximaProduto));
        ambiente.Pressionar(mapa.ComandoVoltar);

        ambiente.Pressionar(doses.ComandoSalvar);
        // Waits for the second dialog, which is the one after the earlier refusal. The save has to
        // finish before the folder is deleted.
        ambiente.AguardarAte(() => ambiente.Dialogo.Mensagens.Count == 2);
        // The shapefiles are deleted before the screen is reopened. The reloaded polygons must
        // therefore come from the saved data, not from the files.
        pasta.Delete(true);
        ambiente.Pressionar(doses.ComandoVoltar);
        var recarregada = Abrir();
        Assert.Equal(150f, recarregada.Produto1.Dose);
        Assert.Equal([100f, 300f], recarregada.Produto1.InformacaoShapePoligono.Poligonos.Select(p => p.Coluna1));
        Assert.Equal([40f, 60f], recarregada.Produto2.InformacaoShapePoligono.Poligonos.Select(p => p.Coluna1));
        Assert.Null(recarregada.Produto3.InformacaoShapePoligono);
    }
}
