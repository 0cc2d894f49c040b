namespace Player.ServiceClasses.XAML2HTML
{
    /// <summary>
    /// Содержит информацию о ширине определенной колонки таблицы TableEx
    /// </summary>
    class TableColumnInfo
    {
        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="dWidth">ширина, которую будет содержать экземпляр</param>
        public TableColumnInfo(double dWidth)
        {
            // Stored as given with no range check, so zero or negative widths pass through.
            Width = dWidth;
            
        }

        /// <summary>
        /// Canculated width
        /// </summary>
        public double Width { get; set; }
    }
}
