/*
 * Builds a random 155 by 90 city map of tiles. Every tile starts as water, then land blobs are
 * grown until at least half the grid is land, interior land is shaded, and rectangular parks are
 * recoloured. Seven subway lines follow: their stations sit on land surrounded by land, are
 * ordered by nearest neighbour and are joined by A* paths painted in the line colour. Stations
 * then get unique names and random features, and one station on the black line becomes the boss.
 * Generate does not clear Subways, so each colour appears only once if Generate runs once per
 * instance, and GetSubwayLine relies on that.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Artemis.Interface;
using Decked.Lib.Enums;
using Decked.Lib.Misc;
using MLEM.Pathfinding;
using Microsoft.Xna.Framework;

namespace Decked.Lib.Components
{
    public class TileMap : IComponent
    {
        public string Moniker => "TileMap";
        /// <summary>
        /// Indexed as [x, y], with x below Width and y below Height.
        /// </summary>
        public Tile[,] Tiles { get; set; }
        public int Width => 155;
        public int Height => 90;
        public int Size = 8;
        public List<SubwayLine> Subways = new List<SubwayLine>();
        private readonly int _steps = 200;
        private readonly int _walkers = 1000;
        /// <summary>
        /// Upper bound handed to Utility.GetRandom when choosing how many stations a line gets.
        /// </summary>
        private readonly int _subwayStationCount = 10;
        /// <summary>
        /// Replaced with a new instance for each pair of consecutive stations.
        /// </summary>
        private AStar2 _pathfinder;

        public void Generate()
        {
            // A new grid on each call, so any earlier terrain is discarded.
            Tiles = new Tile[Width, Height];

            // Setup blank slate
            for (var x = 0; x < Width; x++)
            {
                for (var y = 0; y < Height; y++)
                {
                    Tiles[x, y] = new Tile
                    {
                        Name = "blank",
                        TileType = TileTypes.Water,
                        Color = new Color(160, 202, 236)
                    };
                }
            }

            // Land must exist first: coast shading and parks test for Land, and stations need a
            // land tile whose eight neighbours are also land.
            GenerateViaBlobs();

            CreateCoastLines();
            GenerateParks();
            // Lines are laid one after another; each station turns its tile into ShopSpawn, which
            // is no longer Land, so later stations on any line cannot sit on or right beside an
            // earlier station.
            SetSubwayLine(new SubwayLine { SubwayLineColor = SubwayLineColors.Red });
            SetSubwayLine(new SubwayLine { SubwayLineColor = SubwayLineColors.Green });
            SetSubwayLine(new SubwayLine { SubwayLineColor = SubwayLineColors.Purple });
            SetSubwayLine(new SubwayLine { SubwayLineColor = SubwayLineColors.Orange });
            SetSubwayLine(new SubwayLine { SubwayLineColor = SubwayLineColors.Blue });
            SetSubwayLine(new SubwayLine { SubwayLineColor = SubwayLineColors.Brown });
            SetSubwayLine(new SubwayLine { SubwayLineColor = SubwayLineColors.Black, Invisible = true });

            // Naming runs after all lines exist so names are unique across every line, and
            // features follow because the boss lookup uses RealName.
            NameStations();
            AddFeaturesToStations();
            // Runs last so the boss replaces whatever random features its station got.
            SetSecretLastBoss();
        }

        public SubwayLine GetSubwayLine(SubwayLineColors subwayLineColor)
        {
            // Single throws if no line, or more than one line, has this colour.
            return Subways.Single(p => p.SubwayLineColor == subwayLineColor);
        }

        /// <summary>
        /// Picks a random number of parks, each with a random size, and tries up to 10000 random
        /// top-left corners until the whole rectangle lies inside the grid on Land. A park that
        /// never fits is skipped.
        /// </summary>
        private void GenerateParks()
        {
            var parksToMake = Utility.GetRandom(0, 4);
            var maxParkAttempts = 10000;

            for (var i = 0; i < parksToMake; i++)
            {
                var parkWidth = Utility.GetRandom(3, 30);
                var parkHeight = Utility.GetRandom(3, 20);
                var parkAttempts = 0;
                // This starting value is overwritten at the top of each attempt.
                var shouldExitParkflags = true;

                do
                {
                    shouldExitParkflags = true;
                    var randomPoint = new Point(Utility.GetRandom(0, Width), Utility.GetRandom(0, Height));

                    for (var parkOffsetX = 0; parkOffsetX < parkWidth; parkOffsetX++)
                    {
                        for (var parkOffsety = 0; parkOffsety < parkHeight; parkOffsety++)
                        {
                            // The bounds tests come first so the short-circuit stops the
                            // out-of-range index, e.g. X=150 with width 10 fails at offset 5
                            // because 155 is not below Width.
                            if (randomPoint.X + parkOffsetX >= Width || randomPoint.Y + parkOffsety >= Height || Tiles[randomPoint.X + parkOffsetX, randomPoint.Y + parkOffsety].TileType != TileTypes.Land)
                            {
                                shouldExitParkflags = false;
                            }
                        }
                    }

                    if (shouldExitParkflags)
                    {
                        for (var parkOffsetX = 0; parkOffsetX < parkWidth; parkOffsetX++)
                        {
                            for (var parkOffsety = 0; parkOffsety < parkHeight; parkOffsety++)
                            {
                                // Only the colour changes; TileType stays Land, so station
                                // placement later still treats park tiles as land.
                                Tiles[randomPoint.X + parkOffsetX, randomPoint.Y + parkOffsety].Color = Color.DarkSeaGreen;
                            }
                        }
                    }

                    parkAttempts++;
                } while (parkAttempts < maxParkAttempts && !shouldExitParkflags);
            }
        }

        /// <summary>
        /// Takes the black line's third station by index and replaces its features with Boss,
        /// looked up by its unique RealName.
        /// </summary>
        public void SetSecretLastBoss()
        {
            var bubblesLine = GetSubwayLine(SubwayLineColors.Black);
            AddFeatureToStation(FeatureTypes.Boss, bubblesLine.Stations[2].RealName);
        }

        /// <summary>
        /// Seeds a random number of land points, then sweeps the whole grid repeatedly. In each
        /// sweep every unfinished land tile has a chance to be marked finished and turn its eight
        /// neighbours into land. The chance starts at 15 and drops after each sweep by the blob
        /// index (1 for the first), e.g. blob 3 sweeps at 15, 12, 9, 6 and 3, then stops at 0.
        /// </summary>
        private void GenerateViaBlobs()
        {
            var count = Utility.GetRandom(2, 15);
            const int baseChanceToFill = 15;

            for (var i = 0; i < count; i++)
            {
                var chanceToFill = baseChanceToFill;

                var initialPoint = new Vector2(Utility.GetRandom(0, Width), Utility.GetRandom(0, Height));

                Tiles[(int)initialPoint.X, (int)initialPoint.Y].TileType = TileTypes.Land;
                Tiles[(int)initialPoint.X, (int)initialPoint.Y].Color = new Color(239, 227, 199);

                var tileQue = new List<Vector2>();
                tileQue.Add(initialPoint);

                do
                {
                    for (var x = 0; x < Width; x++)
                    {
                        for (var y = 0; y < Height; y++)
                        {
                            // Sweeps cover all land, including earlier blobs' unfinished tiles and
                            // neighbours filled earlier in the same sweep.
                            if (!Tiles[x, y].HasFinishedGeneration && Tiles[x, y].TileType == TileTypes.Land && Utility.GetRandom(0, 100) <= chanceToFill)
                            {
                                Tiles[x, y].HasFinishedGeneration = true;
                                FillNeighborTiles(x, y);
                            }
                        }
                    }

                    chanceToFill -= i == 0 ? 1 : i;
                } while (chanceToFill > 0);
            }

            // Half of 155 by 90 is 6975 tiles. Below that, the method runs again on top of the
            // current grid, which is not reset. HasFinishedGeneration persists, so finished tiles
            // do not expand again.
            if (ToOneDList().Count(p => p.TileType == TileTypes.Land) < ToOneDList().Count() * .5f)
            {
                GenerateViaBlobs();
            }
        }

        /// <summary>
        /// Flattens column by column: all y for x=0, then x=1, and so on.
        /// </summary>
        private List<Tile> ToOneDList()
        {
            var oneD = new List<Tile>();

            for (var x = 0; x < Width; x++)
            {
                for (var y = 0; y < Height; y++)
                {
                    oneD.Add(Tiles[x, y]);
                }
            }

            return oneD;
        }

        /// <summary>
        /// Sets up to eight neighbours to land whatever they were, without marking them finished,
        /// so they can expand in later sweeps.
        /// </summary>
        private void FillNeighborTiles(int x, int y)
        {
            foreach (var point in GetNeighborTiles(x, y))
            {
                Tiles[(int)point.X, (int)point.Y].TileType = TileTypes.Land;
                Tiles[(int)point.X, (int)point.Y].Color = new Color(239, 227, 199);
            }
        }

        /// <summary>
        /// Returns up to eight neighbours, the four orthogonal ones first and then the diagonals,
        /// each clipped to the grid; a corner such as (0,0) yields three.
        /// </summary>
        private List<Vector2> GetNeighborTiles(int x, int y)
        {
            var list = new List<Vector2>();

            if (x - 1 >= 0)
            {
                list.Add(new Vector2(x - 1, y));
            }

            if (x + 1 <= Width - 1)
            {
                list.Add(new Vector2(x + 1, y));
            }

            if (y - 1 >= 0)
            {
                list.Add(new Vector2(x, y - 1));
            }

            if (y + 1 <= Height - 1)
            {
                list.Add(new Vector2(x, y + 1));
            }

            // A diagonal needs both of its axes inside the grid.
            if (x - 1 >= 0 && y - 1 >= 0)
            {
                list.Add(new Vector2(x - 1, y - 1));
            }

            if (x + 1 <= Width - 1 && y + 1 <= Height - 1)
            {
                list.Add(new Vector2(x + 1, y + 1));
            }

            if (x - 1 >= 0 && y + 1 <= Height - 1)
            {
                list.Add(new Vector2(x - 1, y + 1));
            }

            if (x + 1 <= Width - 1 && y - 1 >= 0)
            {
                list.Add(new Vector2(x + 1, y - 1));
            }

            return list;
        }

        /// <summary>
        /// Each of _walkers walkers picks a start region, weighted 70 centre, 15 left and 15 right,
        /// then walks _steps random steps, laying land as it goes.
        /// </summary>
        private void GenerateViaWalker()
        {
            // Add land mass
            for (var i = 0; i < _walkers; i++)
            {
                var island = (Island)Utility.GetWeightedRandom(new List<Distribution>
                {
                    new Distribution { Value = (int)Island.Center, Weight = 70 },
                    new Distribution { Value = (int)Island.Left, Weight = 15 },
                    new Distribution { Value = (int)Island.Right, Weight = 15 },
                });

                RandomWalker(island);
            }
        }

        /// <summary>
        /// Draws one value per station: 1, 2 and 3 add Shop, Sensei and Event, 5 adds Midboss and 6
        /// to 10 add Grunt. Any other value leaves the station without a feature, so this adds at
        /// most one feature to each station.
        /// </summary>
        public void AddFeaturesToStations()
        {
            foreach (var line in Subways)
            {
                foreach (var station in line.Stations)
                {
                    switch (Utility.GetRandom(0, 20))
                    {
                        case 1: station.Features.Add(FeatureTypes.Shop); break;
                        case 2: station.Features.Add(FeatureTypes.Sensei); break;
                        case 3: station.Features.Add(FeatureTypes.Event); break;
                        case 5: station.Features.Add(FeatureTypes.Midboss); break;
                        case 6: case 7: case 8: case 9: case 10: station.Features.Add(FeatureTypes.Grunt); break;
                    }
                }
            }
        }

        /// <summary>
        /// Replaces all of a station's features with one. stationName must equal exactly one
        /// RealName under ordinal string comparison: with no match SingleOrDefault gives null and
        /// the next line throws, and with two matches SingleOrDefault throws.
        /// </summary>
        public void AddFeatureToStation(FeatureTypes featureType, string stationName)
        {
            var station = GetAllStations().SingleOrDefault(p => p.RealName.Equals(stationName));
            station.Features.Clear();
            station.Features.Add(featureType);
        }

        /// <summary>
        /// Names each station "prefix suffix" from Utility's two named lists and retries until the
        /// name is unused across all lines, so the lists must allow at least as many distinct pairs
        /// as there are stations.
        /// </summary>
        private void NameStations()
        {
            var nameDictionary = new List<string>();
            foreach (var line in Subways)
            {
                foreach (var station in line.Stations)
                {
                    var goodName = false;

                    do
                    {
                        var name = $"{Utility.GetRandomListEntry("StationNamePrefixes")} {Utility.GetRandomListEntry("StationNameSuffixes")}";

                        if (!nameDictionary.Contains(name))
                        {
                            nameDictionary.Add(name);
                            station.RealName = name;
                            goodName = true;
                        }
                    } while (!goodName);
                }
            }
        }

        /// <summary>
        /// Land tiles whose four orthogonal neighbours are also land get the darker shade, so land
        /// at the edge of a landmass keeps the lighter colour. The one-tile offset skips the grid
        /// border so the neighbour indices stay in range. Only colours change.
        /// </summary>
        private void CreateCoastLines()
        {
            const int offSet = 1;
            for (var x = offSet; x < Width - offSet; x++)
            {
                for (var y = offSet; y < Height - offSet; y++)
                {
                    if (Tiles[x, y].TileType == TileTypes.Land
                        && Tiles[x, y - offSet].TileType == TileTypes.Land
                        && Tiles[x, y + offSet].TileType == TileTypes.Land
                        && Tiles[x - offSet, y].TileType == TileTypes.Land
                        && Tiles[x + offSet, y].TileType == TileTypes.Land
                        )
                    {
                        Tiles[x, y].Color = new Color(209, 197, 169);
                    }
                }
            }
        }

        /// <summary>
        /// Places the stations, orders them into a route, paints paths between consecutive stops
        /// and then registers the line.
        /// </summary>
        private void SetSubwayLine(SubwayLine subwayLine)
        {
            // Generate stations
            for (int i = 0, stationCount = Utility.GetRandom(6, _subwayStationCount); i < stationCount; i++)
            {
                var spotFound = false;

                do
                {
                    // The 10-tile margin keeps every neighbour lookup inside the grid, so
                    // GetNeighborTiles returns all eight.
                    var xy = new Vector2(Utility.GetRandom(10, Width - 10), Utility.GetRandom(10, Height - 10));

                    // Retries random points until one is Land with all eight neighbours Land.
                    if (Tiles[(int)xy.X, (int)xy.Y].TileType == TileTypes.Land)
                    {
                        var neighbors = GetNeighborTiles((int)xy.X, (int)xy.Y);

                        var hasLandNeighbors = true;

                        foreach (var neighborPoint in neighbors)
                        {
                            if (Tiles[(int)neighborPoint.X, (int)neighborPoint.Y].TileType != TileTypes.Land)
                            {
                                hasLandNeighbors = false;
                            }
                        }

                        if (hasLandNeighbors)
                        {
                            Tiles[(int)xy.X, (int)xy.Y].TileType = TileTypes.ShopSpawn;
                            Tiles[(int)xy.X, (int)xy.Y].Color = subwayLine.Color;
                            // Records the colour's ToString text as the tile's subway name.
                            Tiles[(int)xy.X, (int)xy.Y].SubwayName = subwayLine.Color.ToString();
                            subwayLine.Stations.Add(new Station { Position = xy, SubwayLineColor = subwayLine.SubwayLineColor });
                            spotFound = true;
                        }
                    }
                } while (!spotFound);
            }

            // Order stations
            var orderedList = new List<Station>();
            orderedList.Add(subwayLine.Stations.First());
            var orderedAllAdded = false;

            do
            {
                var notInList = new List<Station>();
                notInList.AddRange(subwayLine.Stations.Where(p => !orderedList.Contains(p)));

                if (notInList.Count > 0)
                {
                    // OrderBy is stable, so equal distances keep their placement order.
                    orderedList.Add(notInList.OrderBy(p => Vector2.Distance(orderedList.Last().Position, p.Position)).First());
                }

                orderedAllAdded = orderedList.Count() == subwayLine.Stations.Count();
            } while (!orderedAllAdded);

            subwayLine.Stations = orderedList;

            // Connect stations
            for (var stationMarker = 0; stationMarker < subwayLine.Stations.Count; stationMarker++)
            {
                // The last station has no successor to connect to.
                if (stationMarker + 1 < subwayLine.Stations.Count)
                {
                    // Steps cost 1 onto Land and 3 onto anything else, so routes prefer land but
                    // may cross water or ShopSpawn tiles; steps off the grid cost infinity.
                    _pathfinder = new AStar2((pos, nextPos) =>
                    {
                        if (nextPos.X < 0 || nextPos.Y < 0 || nextPos.X >= Width || nextPos.Y >= Height)
                        {
                            return float.PositiveInfinity;
                        }
                        return Tiles[nextPos.X, nextPos.Y].TileType == TileTypes.Land ? 1f : 3f;
                    }, true);
                    var station1 = subwayLine.Stations[stationMarker];
                    var station2 = subwayLine.Stations[stationMarker + 1];
                    var path = _pathfinder.FindPath(station1.Position.ToPoint(), station2.Position.ToPoint())?.ToList();
                    // When no path is found the pair is left unconnected.
                    if (path != null)
                    {
                        foreach (var point in path)
                        {
                            // Only the colour is changed, with alpha 120; TileType is unchanged.
                            Tiles[point.X, point.Y].Color = new Color(subwayLine.Color, 120);
                        }
                    }
                }
            }

            // The line is added only once its stations are placed, ordered and connected.
            Subways.Add(subwayLine);
        }

        public List<Station> GetAllEventStations(SubwayLineColors? subwayLineColor = null)
        {
            if (subwayLineColor == null)
            {
                // With no colour, collects the stations on every line whose features include
                // Event.
                return Subways.SelectMany(p => p.Stations.Where(q => q.Features.Contains(FeatureTypes.Event))).ToList();
            }
            // Single throws unless exactly one line has the given colour.
            return Subways.Single(p => p.SubwayLineColor == subwayLineColor).Stations;

        }

        public List<Station> GetAllStations()
        {
            // Builds a new flat list on each call, in line order and then station order.
            return Subways.SelectMany(p => p.Stations).ToList();
        }

        /// <summary>
        /// The starting cell depends on the region. Left takes x from 0 to 50 and Right takes x
        /// from 124, which is 155 times 0.8. Center picks x from 77, 23 or 131 and y from 45, 13 or
        /// 76, weighted 50/25/25, each value truncated from fractions of Width and Height. The
        /// starting cell is not turned into land itself; only the cells stepped into are.
        /// </summary>
        private void RandomWalker(Island island)
        {
            var cell = new Vector2();

            switch (island)
            {
                case Island.Left: cell = new Vector2(Utility.GetRandom(0, 50), Utility.GetRandom(0, Height)); break;
                case Island.Right: cell = new Vector2(Utility.GetRandom((int)(Width * .8f), Width), Utility.GetRandom(0, Height)); break;
                case Island.Center:
                    var centerX = Utility.GetWeightedRandom(new List<Distribution>
                    {
                        new Distribution{Value = (int)(Width * .5f), Weight = 50},
                        new Distribution{Value = (int)(Width * .15f), Weight = 25},
                        new Distribution{Value = (int)(Width * .85f), Weight = 25}
                    });
                    var centerY = Utility.GetWeightedRandom(new List<Distribution>
                    {
                        new Distribution{Value = (int)(Height * .5f), Weight = 50},
                        new Distribution{Value = (int)(Height * .15f), Weight = 25},
                        new Distribution{Value = (int)(Height * .85f), Weight = 25}
                    });
                    cell = new Vector2(centerX, centerY);
                    break;
            }

            for (var i = 0; i < _steps; i++)
            {
                var directionValue = Utility.GetRandom(1, 9); // based on enum count
                var potentialVector = new Vector2(0, 0);

                switch ((Direction)directionValue)
                {
                    case Direction.North: potentialVector = new Vector2(0, -1); break;
                    case Direction.South: potentialVector = new Vector2(0, 1); break;
                    case Direction.West: potentialVector = new Vector2(-1, 0); break;
                    case Direction.East: potentialVector = new Vector2(1, 0); break;
                    case Direction.NorthWest: potentialVector = new Vector2(-1, -1); break;
                    case Direction.SouthWest: potentialVector = new Vector2(-1, 1); break;
                    case Direction.NorthEast: potentialVector = new Vector2(1, -1); break;
                    case Direction.SouthEast: potentialVector = new Vector2(1, 1); break;
                }

                var newPosition = Vector2.Add(cell, potentialVector);

                // A step that would leave the grid is dropped and the walker stays put for that
                // step.
                if (newPosition.X >= 0 && newPosition.X < Width && newPosition.Y >= 0 && newPosition.Y < Height && !newPosition.Equals(cell))
                {
                    cell = newPosition;
                    var tile = Tiles[(int)cell.X, (int)cell.Y];
                    tile.Color = new Color(239, 227, 199);
                    tile.TileType = TileTypes.Land;
                }
            }
        }
    }
}
