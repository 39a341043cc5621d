/*
 * Fixed sample data for the word game: a three-word level, the three move commands, a hint price
 * list and an economy stocked with coins. GameController uses its commands and economy for every
 * real level.
 */
using System.Collections.Generic;

namespace MidaVel.WordGame.Gamelogic.Tests {
    public class PrototypeLevel
    {
        public const string HINTS = "hints";

        public static string[] wordsList = new string[] { "foobar", "foo", "bar" };

        public PrototypeLevel()
        {
        }

        public static WordGameLevel GetPrototypeLevel() {
            var mockLevel = new WordGameLevel {
                            words = wordsList
                    };
            return mockLevel;
        }

        /// <summary>
        /// Each read creates new command instances, so games never share them.
        /// </summary>
        public static MoveCommand[] PrototypeMoveCommands {
            get {
                var commands = new MoveCommand[] {
                        new PlayMoveCommand(),
                        new PlayHintCommand(),
                        new PlayShuffleCommand()
                    };
                return commands;
            }
        }

        public static IngamePrices PriceList {
            get
            {
                // Hint prices per use are 10, then 20, then 30 for every later hint, because
                // ItemValue clamps the index.
                int[] pricelist = { 10, 20, 30 };
                var hintValue = new ItemValue(pricelist);
                var dictionary = new Dictionary<string, ItemValue>() {
                    { HINTS, hintValue }
                };

                var prices = new IngamePrices(dictionary);
                return prices;
            }
        }

        public static GameEconomy Economy {
            get {
                var inventory = new Inventory();
                // 20000 coins cover 10 + 20 for the first two hints and then 666 more at 30 each,
                // 668 hints in all.
                inventory.UpdateInventoryItem("coins", 20000, false);

                return new GameEconomy(inventory, PriceList);
            }
        }
    }
}
