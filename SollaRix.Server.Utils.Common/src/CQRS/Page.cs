/*
 * Describes a paging request by page index, page size and whether to compute a total count.
 */
namespace SollaRix.Server.Utils.Common.CQRS
{
    public record Page(int PageIndex, int PageSize, bool CalculateTotal = false)
    {
        private readonly int _pageIndex = PageIndex;
        private readonly int _pageSize = PageSize;
        private readonly bool _calculateTotal = CalculateTotal;

        public int PageIndex { get => _pageIndex; init => _pageIndex = value; }
        public int PageSize { get => _pageSize; init => _pageSize = value; }
        public bool CalculateTotal { get => _calculateTotal; init => _calculateTotal = value; }

        /// <summary>
        /// Default asks for index 0 with size 100 and requests a total count.
        /// </summary>
        public static Page Default = new Page(0, 100, CalculateTotal: true);
    }
}
