namespace QuaraTo
{
    /// <summary>
    /// An allergen tile. It is the AllergenDetailDto of the allergy list under the name the view
    /// models use, so the two are one type.
    /// </summary>
    public class AllergenDetailViewModel : AllergenDetailDto
    {
    }
}
