/*
 * Request body holding only the allergy list, as taken by the allergies-only profile update.
 */
using System.Collections.Generic;

namespace QuaraTo.Dto
{
    public class AllergenProflleDto
    {
        public List<string> allergies { get; set; }
    }
}
