// Stand-in for MonoGame.Extended (MonoGame.Extended.Content, .Serialization): written from Decked's calls only; see README.md.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using MonoGame.Extended.Serialization;
using MonoGame.Extended.Sprites;
using MonoGame.Extended.TextureAtlases;
using Newtonsoft.Json;

namespace MonoGame.Extended.Serialization
{
    /// <summary>
    /// Reads a sprite sheet from a plain JSON file under the content root, e.g.
    /// {"texture":"characters/punk/punk","frameWidth":50,"frameHeight":50,
    ///  "animations":{"idle":{"frames":[0,1],"frameDuration":0.3,"isLooping":true}}}.
    /// The texture name is relative to the content root; frames are numbered row by row.
    /// </summary>
    public class JsonContentLoader
    {
        internal T Load<T>(ContentManager content, string assetName)
        {
            if (typeof(T) != typeof(SpriteSheet))
            {
                throw new NotSupportedException($"JsonContentLoader reads only sprite sheets, not {typeof(T).Name}.");
            }

            string path = Path.Combine(content.RootDirectory, assetName).Replace('\\', '/');
            SpriteSheetFile file;
            using (var reader = new StreamReader(TitleContainer.OpenStream(path)))
            {
                file = JsonConvert.DeserializeObject<SpriteSheetFile>(reader.ReadToEnd());
            }

            var texture = content.Load<Texture2D>(file.Texture);
            int columns = texture.Width / file.FrameWidth;
            int count = columns * (texture.Height / file.FrameHeight);
            var frames = Enumerable.Range(0, count)
                .Select(i => new TextureRegion2D(texture, new Rectangle(i % columns * file.FrameWidth, i / columns * file.FrameHeight, file.FrameWidth, file.FrameHeight)))
                .ToArray();

            foreach (var (name, animation) in file.Animations)
            {
                if (animation.Frames == null || animation.Frames.Length == 0 || animation.Frames.Any(f => f < 0 || f >= count) || animation.FrameDuration <= 0)
                {
                    throw new InvalidDataException($"{path}: animation \"{name}\" needs frames between 0 and {count - 1} and a positive frameDuration.");
                }
            }

            return (T)(object)new SpriteSheet(frames, file.Animations);
        }

        private class SpriteSheetFile
        {
            public string Texture { get; set; }
            public int FrameWidth { get; set; }
            public int FrameHeight { get; set; }
            public Dictionary<string, SpriteSheetAnimation> Animations { get; set; }
        }
    }
}

namespace MonoGame.Extended.Content
{
    public static class ContentManagerExtensions
    {
        /// <summary>Loads the asset file named exactly so (extension included) with the given loader.</summary>
        public static T Load<T>(this ContentManager content, string assetName, JsonContentLoader loader)
        {
            return loader.Load<T>(content, assetName);
        }
    }
}
