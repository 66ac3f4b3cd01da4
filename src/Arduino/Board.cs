/*
 * Board holds the four values that describe uploading to one board: a display name and the avrdude
 * part, programmer and baud rate. Every Board is built through the single constructor, which sets
 * each property once and checks nothing, so null or empty strings and a zero or negative speed are
 * kept as given.
 */
using System;

namespace Arduino
{
    /// <summary>
    /// One board's upload settings for avrdude.
    /// </summary>
    public class Board
    {
        #region Name
        private string _name = string.Empty;
        public string Name
        {
            get { return this._name; }
            set { this._name = value; }
        }
        #endregion
        #region Mcu
        /// <summary>
        /// The empty-string defaults never show on a constructed Board, because the constructor
        /// always overwrites them, even with null.
        /// </summary>
        private string _mcu = string.Empty;
        /// <summary>
        /// avrdude's part (-p).
        /// </summary>
        public string Mcu
        {
            get { return this._mcu; }
            set { this._mcu = value; }
        }
        #endregion
        #region Protocol
        private string _protocol = string.Empty;
        /// <summary>
        /// avrdude's programmer (-c).
        /// </summary>
        public string Protocol
        {
            get { return this._protocol; }
            set { this._protocol = value; }
        }
        #endregion
        #region Speed
        private int _speed;
        /// <summary>
        /// The bootloader's baud rate (-b).
        /// </summary>
        public int Speed
        {
            get { return this._speed; }
            set { this._speed = value; }
        }
        #endregion

        public Board(string name, string mcu, string protocol, int speed)
        {
            this.Name = name;
            this.Mcu = mcu;
            this.Protocol = protocol;
            this.Speed = speed;
        }
    }
}
