/*
 * Pairs a form id with whether that form is marked as a favorite.
 */
namespace SafetyProduct.Legacy.Data.Audit
{
    public class FavoriteFormModel
    {
        public int FormId { get; set; }

        public bool IsFavorite { get; set; }
    }
}
