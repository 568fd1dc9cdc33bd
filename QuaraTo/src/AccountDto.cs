/*
 * Shapes of an account login reply: the token fields under data, with any server messages
 * alongside them.
 */
using System.Collections.Generic;

namespace QuaraTo
{
    public class AccountDetail
    {
        public string access_token { get; set; }
        public int expires_in { get; set; }
        public string refresh_token { get; set; }
        public string token_type { get; set; }
    }

    public class AccountDto
    {
        public AccountDetail data;
        public List<MessagesDetailsDto> messages;
    }
}
