namespace CALVAVO.Model
{
    #region Using Directives

    using System;

    #endregion

    /// <summary>
    /// Fixed sizes of a configuration, and the times new elements start with.
    /// </summary>
    public static class Constants
    {
        /// <summary>
        /// Columns of a functional page: inputs stand in the first, safety outputs in the last and
        /// blocks in those between.
        /// </summary>
        public const int FUNCTIONAL_DIAGRAM_COLUMNS = 6;

        /// <summary>Rows of a functional page; an element takes as many as its GridRowHeight.</summary>
        public const int FUNCTIONAL_DIAGRAM_ROWS = 20;

        /// <summary>
        /// The most signals one input node takes: a safety output's input and the input of the
        /// OR, NAND and NOR blocks.
        /// </summary>
        public const int MAXIMUM_INPUT_NODE_CONNECTIONS = 8;

        /// <summary>Modules a project holds, the controller in slot 0 included.</summary>
        public const int MAXIMUM_MODULES = 9;

        /// <summary>Virtual status outputs a controller sends, numbered from 0.</summary>
        public const int MAXIMUM_VIRTUAL_STATUS_OUTPUTS = 256;

        /// <summary>Function blocks a controller runs.</summary>
        public const int MAXIMUM_FUNCTION_BLOCKS = 64;

        /// <summary>Status outputs of an SC10 controller.</summary>
        public const int MAXIMUM_SC10_STATUS_OUTPUTS = 4;

        /// <summary>Devices one ISD chain takes.</summary>
        public const int MAXIMUM_ISD_DEVICES_PER_CHAIN = 32;

        /// <summary>
        /// The times of a new block (bypass and muting time limits, muting end delay, maximum
        /// enabling time): each starts at BLOCK_TIME and is set between BLOCK_TIME_MINIMUM and
        /// BLOCK_TIME_MAXIMUM in steps of BLOCK_TIME_INCREMENT.
        /// </summary>
        public static readonly TimeSpan BLOCK_TIME = TimeSpan.FromSeconds(10);
        public static readonly TimeSpan BLOCK_TIME_MINIMUM = TimeSpan.FromMilliseconds(100);
        public static readonly TimeSpan BLOCK_TIME_MAXIMUM = TimeSpan.FromHours(1);
        public static readonly TimeSpan BLOCK_TIME_INCREMENT = TimeSpan.FromMilliseconds(100);

        /// <summary>The debounce times of a new safety input, in the same way.</summary>
        public static readonly TimeSpan DEBOUNCE_TIME = TimeSpan.FromMilliseconds(6);
        public static readonly TimeSpan DEBOUNCE_TIME_MINIMUM = TimeSpan.FromMilliseconds(6);
        public static readonly TimeSpan DEBOUNCE_TIME_MAXIMUM = TimeSpan.FromMilliseconds(1000);
        public static readonly TimeSpan DEBOUNCE_TIME_INCREMENT = TimeSpan.FromMilliseconds(1);
    }
}
