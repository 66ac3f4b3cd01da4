using System;
using System.Collections.Generic;

namespace Arduino
{
    /// <summary>
    /// The boards that the tool knows.
    /// </summary>
    public class Environment
    {
        private List<Board> _boards = new List<Board>();

        public Environment()
        {
            // ATmega32U4 with the AVR109 bootloader.
            this._boards.Add(new Board("Melvivex", "atmega32u4", "avr109", 57600));
        }

        /// <summary>
        /// Returns the board of that name, or null.
        /// </summary>
        public Board FindBoardFromName(string name)
        {
            return this._boards.Find(board => board.Name == name);
        }
    }
}
