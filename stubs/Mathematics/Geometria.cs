// Stand-in for the maker's Solribex.Mathematics geometry, geographic model and shape maps, handing area and shapefiles to NetTopologySuite and UTM to ProjNET.
using NetTopologySuite.Geometries;
using ProjNet.CoordinateSystems;
using ProjNet.CoordinateSystems.Transformations;

namespace Solribex.Mathematics.Model.Geometry.DoublePrecision
{
    public readonly record struct Point2D(double X, double Y)
    {
        public double Distance(ref Point2D outro) => Math.Sqrt((X - outro.X) * (X - outro.X) + (Y - outro.Y) * (Y - outro.Y));
    }

    public sealed record PolyLine2D(IReadOnlyList<Point2D> Points);

    public sealed class Polygon2D(Point2D[] pontos)
    {
        public IReadOnlyList<Point2D> Points => pontos;

        public PolyLine2D PolyLine2D => new(pontos);

        public double Area() => Poligono()?.Area ?? 0;

        public Point2D Centroid() => Poligono() is { } poligono ? new(poligono.Centroid.X, poligono.Centroid.Y) : pontos.FirstOrDefault();

        public bool IsAt(Point2D ponto) => Poligono()?.Covers(new GeometryFactory().CreatePoint(new Coordinate(ponto.X, ponto.Y))) ?? false;

        private Polygon? Poligono() => pontos.Length < 3 ? null
            : new GeometryFactory().CreatePolygon(pontos.Append(pontos[0]).Select(p => new Coordinate(p.X, p.Y)).ToArray());
    }

    public readonly record struct Rectangle2D(Point2D Minimo, Point2D Maximo)
    {
        public Rectangle2D(Point2D origem, double largura, double altura) : this(origem, new Point2D(origem.X + largura, origem.Y + altura))
        {
        }

        public Rectangle2D(ref Point2D minimo, ref Point2D maximo) : this(minimo, maximo)
        {
        }

        public double Left => Minimo.X;
        public double Bottom => Minimo.Y;
        public double Right => Maximo.X;
        public double Top => Maximo.Y;
        public double Width => Right - Left;
        public double Height => Top - Bottom;

        public Point2D Centroid() => new((Left + Right) / 2, (Bottom + Top) / 2);
    }

    public abstract class Point2DIndexable
    {
        public abstract Point2D Position { get; }
    }
}

namespace Solribex.Mathematics.Model.Geographic
{
    using Solribex.Mathematics.Model.Geometry.DoublePrecision;

    public readonly record struct GeoPoint(double Latitude, double Longitude);

    public sealed record GeoPolyLine2D(IReadOnlyList<GeoPoint> Points);

    public sealed record GeoPolygon2D(GeoPolyLine2D GeoPolyLine2D)
    {
        public GeoPoint this[int indice] => GeoPolyLine2D.Points[indice];

        public PoligonoUtm ToUtm(Solribex.Mathematics.Model.Geo2D.UtmZone zona) => new([.. GeoPolyLine2D.Points.Select(p => zona.ConvertGeoToUtm(p) ?? default)]);
    }

    public sealed class PoligonoUtm(Point2D[] pontos)
    {
        public Polygon2D ToMetrePolygon() => new(pontos);
    }

    public sealed class UtmZoneRelative(GeoPoint origem) : Solribex.Mathematics.Model.Geo2D.UtmZone(origem);
}

namespace Solribex.Mathematics.Model.Geo2D
{
    using Solribex.Mathematics.Model.Geographic;
    using Solribex.Mathematics.Model.Geometry.DoublePrecision;

    public static class UtmConversions
    {
        public static PoligonoUtm ToUtm(ref GeoPolygon2D poligono, UtmZone zona) => poligono.ToUtm(zona);
    }

    public static class NumeroExtensions
    {
        public static float DoubleToFloat(this double valor) => (float)valor;
    }

    public abstract class UtmZone
    {
        private readonly ICoordinateTransformation transformacao;

        protected UtmZone(GeoPoint origem)
        {
            var zona = (int)Math.Floor((origem.Longitude + 180) / 6) + 1;
            var utm = ProjectedCoordinateSystem.WGS84_UTM(zona, origem.Latitude >= 0);
            transformacao = new CoordinateTransformationFactory().CreateFromCoordinateSystems(GeographicCoordinateSystem.WGS84, utm);
        }

        public Point2D? ConvertGeoToUtm(GeoPoint ponto)
        {
            var (x, y) = transformacao.MathTransform.Transform(ponto.Longitude, ponto.Latitude);
            return double.IsFinite(x) && double.IsFinite(y) ? new Point2D(x, y) : null;
        }
    }
}

namespace Solribex.Mathematics.Model.GeoMapping
{
    using Solribex.Maquina.Cadastro.DominioCapacidade.Mensagens.ModuloBase.Trabalhos.Dados;
    using Solribex.Mathematics.Model.Geographic;

    public enum ShapeType
    {
        Point,
        Polygon
    }

    public sealed record PolygonShape(ShapePoligono Poligono);

    public sealed class ShapeMap(ShapeType tipo = ShapeType.Polygon)
    {
        public ShapeMap(string caminho) : this(NetTopologySuite.IO.Esri.Shapefile.ReadAllFeatures(caminho))
        {
        }

        internal ShapeMap(IEnumerable<NetTopologySuite.Features.Feature> feicoes) : this(ShapeType.Polygon)
        {
            foreach (var feicao in feicoes)
            {
                colunas = [.. feicao.Attributes.GetNames().Where(nome => feicao.Attributes[nome] is IConvertible and not string)];
                var valores = colunas.Select(nome => Convert.ToSingle(feicao.Attributes[nome])).ToArray();
                foreach (var poligono in Poligonos2D(feicao.Geometry))
                    Poligonos.Add(new ShapePoligono
                    {
                        Poligono = new GeoPolygon2D(new GeoPolyLine2D([.. poligono.ExteriorRing.Coordinates.Select(c => new GeoPoint(c.Y, c.X))])),
                        Coluna1 = valores.ElementAtOrDefault(0),
                        Coluna2 = valores.ElementAtOrDefault(1),
                        Coluna3 = valores.ElementAtOrDefault(2),
                        Coluna4 = valores.ElementAtOrDefault(3),
                        Coluna5 = valores.ElementAtOrDefault(4)
                    });
            }
        }

        private string[] colunas = [];

        public List<ShapePoligono> Poligonos { get; } = [];

        public IEnumerable<PolygonShape> Shapes => Poligonos.Select(p => new PolygonShape(p));

        private static IEnumerable<Polygon> Poligonos2D(NetTopologySuite.Geometries.Geometry geometria) => geometria switch
        {
            Polygon poligono => [poligono],
            MultiPolygon multiplo => multiplo.Geometries.OfType<Polygon>(),
            _ => []
        };

        public InformacaoShapePoligono ToInformacaoShapePoligono() => new()
        {
            Poligonos = [.. Poligonos],
            NomeColuna1 = colunas.ElementAtOrDefault(0) ?? string.Empty,
            NomeColuna2 = colunas.ElementAtOrDefault(1) ?? string.Empty,
            NomeColuna3 = colunas.ElementAtOrDefault(2) ?? string.Empty,
            NomeColuna4 = colunas.ElementAtOrDefault(3) ?? string.Empty,
            NomeColuna5 = colunas.ElementAtOrDefault(4) ?? string.Empty
        };
    }
}

namespace Solribex.Mathematics.Infraestrutura.KDTree.Constrained.DoublePrecision
{
    using NetTopologySuite.Index.KdTree;
    using Solribex.Mathematics.Model.Geometry.DoublePrecision;

    public sealed class TreeNode2D<T>(int capacidade) where T : Point2DIndexable
    {
        private readonly KdTree<T> arvore = new();

        public void AddPoint(T elemento) => arvore.Insert(new Coordinate(elemento.Position.X, elemento.Position.Y), elemento);

        public IEnumerable<KeyValuePair<double, T>> NearestNeighbours(in Point2D posicao, int quantidade)
        {
            var alvo = new Coordinate(posicao.X, posicao.Y);
            return arvore.Query(new Envelope(double.MinValue, double.MaxValue, double.MinValue, double.MaxValue))
                .Select(no => new KeyValuePair<double, T>(no.Coordinate.Distance(alvo), no.Data))
                .OrderBy(par => par.Key).Take(quantidade);
        }
    }
}
