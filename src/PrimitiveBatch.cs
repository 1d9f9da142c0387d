using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Cysavel
{
    /// <summary>
    /// Collects the vertices added between Begin and End as one batch of the given primitive type,
    /// with positions in screen pixels. Flush draws every batch ended since the last Flush; it runs
    /// after the sprite batch has ended, so the lines stay on top of the sprites.
    /// </summary>
    public class PrimitiveBatch
    {
        GraphicsDevice device;
        BasicEffect effect;
        PrimitiveType primitiveType;
        List<VertexPositionColor> vertices = new List<VertexPositionColor>();
        List<KeyValuePair<PrimitiveType, VertexPositionColor[]>> batches = new List<KeyValuePair<PrimitiveType, VertexPositionColor[]>>();

        public PrimitiveBatch(GraphicsDevice graphicsDevice)
        {
            device = graphicsDevice;
            effect = new BasicEffect(device);
            effect.VertexColorEnabled = true;
        }

        public void Begin(PrimitiveType type)
        {
            primitiveType = type;
            vertices.Clear();
        }

        public void AddVertex(Vector2 position, Color color)
        {
            vertices.Add(new VertexPositionColor(new Vector3(position, 0), color));
        }

        public void End()
        {
            batches.Add(new KeyValuePair<PrimitiveType, VertexPositionColor[]>(primitiveType, vertices.ToArray()));
        }

        public void Flush()
        {
            // Maps pixels to clip space, with y growing downwards as it does for sprites.
            Viewport viewport = device.Viewport;
            effect.Projection = Matrix.CreateOrthographicOffCenter(0, viewport.Width, viewport.Height, 0, 0, 1);
            effect.CurrentTechnique.Passes[0].Apply();
            foreach (KeyValuePair<PrimitiveType, VertexPositionColor[]> batch in batches)
            {
                int count = batch.Key == PrimitiveType.LineList ? batch.Value.Length / 2
                    : batch.Key == PrimitiveType.LineStrip ? batch.Value.Length - 1
                    : batch.Key == PrimitiveType.TriangleList ? batch.Value.Length / 3
                    : batch.Value.Length - 2;
                if (count > 0)
                    device.DrawUserPrimitives(batch.Key, batch.Value, 0, count);
            }
            batches.Clear();
        }
    }
}
