/*
 * Shapes of a profile response: data holds the account, the profile detail and an ad, and messages
 * sits beside it. AdDto exposes public fields rather than properties.
 */
using System;

namespace QuaraTo.Dtos
{
    public class ProfileDto
    {
        public ProfileDataDto data { get; set; }
        public AEMessagesDto messages { get; set; }
    }

    public class ProfileDataDto
    {
        public AccountDto account { get; set; }
        public ProfileDetailDto profile { get; set; }
        public AdDto ad { get; set; }
    }

    public class AccountDto
    {
        public string username { get; set; }
    }

    public class AdDto
    {
        public String name;
        public String appUrl;
        public String webUrl;
    }
}
