namespace Libraries.Models
{
    /// <summary>
    /// Sign-in data of the LDAP directory.
    /// </summary>
    public class AuthenticationModel
    {
        public AuthenticationModel()
        {
        }

        public AuthenticationModel(string domain, string port, string userName, string password, bool rememberPassword)
        {
            Domain = domain;
            Port = port;
            UserName = userName;
            Password = password;
            RememberPassword = rememberPassword;
        }

        public AuthenticationModel(AuthenticationModel authenticationModel)
            : this(authenticationModel.Domain, authenticationModel.Port, authenticationModel.UserName, authenticationModel.Password, authenticationModel.RememberPassword)
        {
        }

        public string Domain { get; set; }

        public string Port { get; set; }

        public string UserName { get; set; }

        public string Password { get; set; }

        public bool RememberPassword { get; set; }

        /// <summary>
        /// The stored line: domain,port,user,password,remember (read back by
        /// MailMemberService.GetLdapAuthenticationData). The password is kept only when it is to be
        /// remembered.
        /// </summary>
        public override string ToString()
        {
            return string.Format("{0},{1},{2},{3},{4}", Domain, Port, UserName, RememberPassword ? Password : string.Empty, RememberPassword);
        }
    }
}
