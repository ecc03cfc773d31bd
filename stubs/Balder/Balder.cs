// Stand-in for the Balder 3D engine. Nodes are elements; a Game is a panel of nodes and cameras.
// Nothing is rendered: on each frame that the host draws, a shown game asks its heightmaps for
// their heights.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Balder.Math;
using Balder.Objects.Geometries;
using Balder.Rendering;

namespace Balder
{
    /// <summary>
    /// Game joins CompositionTarget.Rendering when it is built and leaves it at Unload, which
    /// Uninitialize also calls. Scene keeps no list of its own: it adds, removes and reads
    /// renderable nodes straight from the game's Children. On each frame, a game that is shown and
    /// not unloaded walks its direct Heightmap children. Each HeightInput handler sees the height
    /// that a grid point kept from the last frame and may set a new one, which is stored. A change
    /// in either segment count starts the grid again at zero.
    /// </summary>
    public struct Color
    {
        public Color(byte red, byte green, byte blue, byte alpha) : this()
        {
            this.Red = red;
            this.Green = green;
            this.Blue = blue;
            this.Alpha = alpha;
        }

        public byte Red { get; set; }
        public byte Green { get; set; }
        public byte Blue { get; set; }
        public byte Alpha { get; set; }
    }

    public class Node : FrameworkElement
    {
        public Node()
        {
            this.Position = new Coordinate();
            this.Rotation = new Coordinate();
        }

        public Coordinate Position { get; set; }
        public Coordinate Rotation { get; set; }
    }

    public class RenderableNode : Node
    {
    }

    /// <summary>
    /// The game's renderable nodes: its children that are renderable.
    /// </summary>
    public class Scene
    {
        private readonly Panel _game;

        internal Scene(Panel game)
        {
            this._game = game;
        }

        public IEnumerable<RenderableNode> RenderableNodes
        {
            get { return this._game.Children.OfType<RenderableNode>().ToList(); }
        }

        public void AddNode(RenderableNode node)
        {
            this._game.Children.Add(node);
        }

        public void RemoveNode(RenderableNode node)
        {
            this._game.Children.Remove(node);
        }
    }
}

namespace Balder.Math
{
    public class Coordinate
    {
        public Coordinate()
        {
        }

        public Coordinate(double x, double y, double z)
        {
            this.X = x;
            this.Y = y;
            this.Z = z;
        }

        public double X { get; set; }
        public double Y { get; set; }
        public double Z { get; set; }
    }
}

namespace Balder.Execution
{
    public class Game : Panel
    {
        private bool _unloaded;

        public Game()
        {
            this.Scene = new Scene(this);
            CompositionTarget.Rendering += this.OnFrame;
        }

        public Scene Scene { get; private set; }
        public View.Camera Camera { get; set; }

        public void Uninitialize()
        {
            this.Unload();
        }

        public void Unload()
        {
            this._unloaded = true;
            CompositionTarget.Rendering -= this.OnFrame;
        }

        private void OnFrame(object sender, EventArgs e)
        {
            if (this._unloaded || !this.IsShown)
                return;
            foreach (var heightmap in this.Children.OfType<Heightmap>().ToList())
                heightmap.RaiseHeightInput();
        }
    }
}

namespace Balder.View
{
    public class Camera : Node
    {
        public Camera()
        {
            this.Target = new Coordinate();
        }

        public Coordinate Target { get; set; }
        public double Far { get; set; }
    }
}

namespace Balder.Lighting
{
    public class OmniLight : Node
    {
    }
}

namespace Balder.Objects
{
    public class Skybox : RenderableNode
    {
    }
}

namespace Balder.Materials
{
    public enum MaterialShade { None, Gouraud }

    public class Material
    {
        public Color Diffuse { get; set; }
        public MaterialShade Shade { get; set; }
    }

    public class ImageMap
    {
    }
}

namespace Balder.Imaging
{
    public class Image
    {
    }
}

namespace Balder.Rendering
{
    public enum DetailLevel { Full, High }
}

namespace Balder.Particles
{
    internal class NamespaceMarker
    {
    }
}

namespace Balder.Objects.Geometries
{
    public class Geometry : RenderableNode
    {
        public Materials.Material Material { get; set; }
    }

    public class Mesh : RenderableNode
    {
    }

    public class Box : Geometry
    {
        public Box()
        {
            this.Dimension = new Coordinate();
        }

        public Color Color { get; set; }
        public Coordinate Dimension { get; set; }
    }

    public class Cylinder : Geometry
    {
    }

    public class HeightmapEventArgs : EventArgs
    {
        public int GridX { get; internal set; }
        public int GridY { get; internal set; }
        public float Height { get; set; }
    }

    public interface IGeometryDetailLevel
    {
        int VertexCount { get; }
        int FaceCount { get; }
    }

    public interface IGeometryContext
    {
        IGeometryDetailLevel GetDetailLevel(DetailLevel level);
    }

    /// <summary>
    /// A grid of LengthSegments by HeightSegments points, two faces to each cell between them.
    /// </summary>
    public class Heightmap : Geometry, IGeometryContext, IGeometryDetailLevel
    {
        private float[,] _heights = new float[0, 0];

        public Heightmap()
        {
            this.LengthSegments = 20;
            this.HeightSegments = 20;
        }

        public int LengthSegments { get; set; }
        public int HeightSegments { get; set; }

        public event EventHandler<HeightmapEventArgs> HeightInput;

        public IGeometryContext GeometryContext
        {
            get { return this; }
        }

        public int VertexCount
        {
            get { return this.LengthSegments * this.HeightSegments; }
        }

        public int FaceCount
        {
            get { return System.Math.Max(0, this.LengthSegments - 1) * System.Math.Max(0, this.HeightSegments - 1) * 2; }
        }

        public IGeometryDetailLevel GetDetailLevel(DetailLevel level)
        {
            return this;
        }

        internal void RaiseHeightInput()
        {
            if (this._heights.GetLength(0) != this.LengthSegments || this._heights.GetLength(1) != this.HeightSegments)
                this._heights = new float[this.LengthSegments, this.HeightSegments];
            for (var x = 0; x < this.LengthSegments; x++)
            {
                for (var y = 0; y < this.HeightSegments; y++)
                {
                    var e = new HeightmapEventArgs { GridX = x, GridY = y, Height = this._heights[x, y] };
                    if (this.HeightInput != null)
                        this.HeightInput(this, e);
                    this._heights[x, y] = e.Height;
                }
            }
        }
    }

    /// <summary>
    /// Normals serve the renderer alone, and none runs here.
    /// </summary>
    public static class GeometryHelper
    {
        public static void CalculateFaceNormals(IGeometryDetailLevel detailLevel)
        {
        }

        public static void CalculateVertexNormals(IGeometryDetailLevel detailLevel)
        {
        }
    }
}
