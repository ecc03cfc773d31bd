/*
 * Runs a ripple simulation on a Balder height map, with a tunnel pixel shader applied to the whole
 * control. _waveMap holds two float layers, chosen by _frameNumber, which flips between 0 and 1 on
 * each Tick. Each Tick drops a disturbance at a random interior grid point and recomputes normals.
 * Heightmap_HeightInput gives each interior point a new height from its neighbours in one layer
 * and its own value in the other.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Balder.Objects.Geometries;
using Balder.Rendering;
using OilSpill.Shaders;


namespace OilSpill.Effects
{
	public partial class TestWaterTunnel : UserControl, IEffect
	{
        
        private bool _started;
        private int _rainCounter = 50;

        int _differential = 20;
        int _frameNumber;
        float[,,] _waveMap;
        TunnelShader _shader;
        System.Random rnd = new Random(125);

        public TestWaterTunnel()
        {
            this.InitializeComponent();
            // InitializeComponent must come first, because the wave map is sized from the
            // HeightMap element's segment counts.
            _waveMap = new float[2, HeightMap.LengthSegments, HeightMap.HeightSegments];
            _shader = new TunnelShader();
            _shader.Center = new Point(.5, .5);
            _shader.Imgsize = new Point(1, 1);
            this.Effect = _shader;
        }

        #region IEffect Members

        public void Init(int height, int width)
        {
            watertunnelGame.Height = height;
            watertunnelGame.Width = width;
        }

        public void Tick(double delta, double totalTime)
        {
            UpdateWater(delta);
        }

        private void UpdateWater(double delta)
        {
            int fn = _frameNumber;

            // Next(L - 6) + 1 gives 1 to L - 6, keeping drops off the border cells that
            // HeightInput skips; fewer than six segments makes Next throw.
            var x = Math.Abs(rnd.Next(HeightMap.LengthSegments - 6) + 1);
            var y = Math.Abs(rnd.Next(HeightMap.HeightSegments - 6) + 1);
            _waveMap[fn, x, y] = this._differential;

            
            
            var faceData = this.HeightMap.GeometryContext.GetDetailLevel(DetailLevel.Full);
            
            // Normals are recomputed only when the full-detail geometry has both faces and
            // vertices.
            if (faceData.FaceCount > 0 && faceData.VertexCount > 0)
            {
                Balder.Objects.Geometries.GeometryHelper.CalculateFaceNormals(faceData);
                Balder.Objects.Geometries.GeometryHelper.CalculateVertexNormals(faceData);
            }
            

            // XOR with 1 swaps the roles of the two wave layers for the next frame.
            _frameNumber = _frameNumber ^ 1;
        }

        public void Start(double time)
        {
            _started = true;
        }

        public void Stop()
        {
            _started = false;
            watertunnelGame.Uninitialize();
            watertunnelGame.Unload();
        }

        public string Id
        {
            get { return "testoilwater"; }
        }

        public Guid EffectId
        {
            get { return Guid.NewGuid(); }
        }

        public bool Started
        {
            get { return _started; }
        }

        public UIElement GetEffectCanvas()
        {
            return this;
        }

        #endregion

        private void Heightmap_HeightInput(object sender, HeightmapEventArgs e)
        {
            float depth = 0;
            int x = e.GridX;
            int y = e.GridY;

            // Border points are skipped so that the x±1 and y±1 reads below stay inside the array.
            if (x <= 0 || y <= 0 || x >= HeightMap.LengthSegments - 1 || y >= HeightMap.HeightSegments - 1)
            {
                return;
            }

            int last = _frameNumber;
            int current = _frameNumber ^ 1;

            // Half the four-neighbour sum in the last layer, minus this point's value in the other
            // layer: neighbours 20, 0, 0, 0 with own 0 give 10, and damping then leaves 9.375.
            depth = ((_waveMap[last, x - 1, y] +
                       _waveMap[last, x + 1, y] +
                       _waveMap[last, x, y - 1] +
                       _waveMap[last, x, y + 1]) / 2 -
                      _waveMap[current, x, y]);

            depth -= depth / 16; // damping

            _waveMap[current, x, y] = depth;
            e.Height = depth;
        }
    }
}
