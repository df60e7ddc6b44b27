namespace CaClient3
{
    /// <summary>
    /// The simulated certificate that CaClientProvider (the simulated encryption-machine driver, CA
    /// type 1001) loads. Its readable twin NorvoBex.CATest1.CATest1Imp holds the same test
    /// certificate inline; this is that certificate (Base64 DER), used for signing and encryption alike.
    /// </summary>
    internal static class 模拟证书信息
    {
        /// <summary>用户签名证书 (the user's signing certificate), as CATest1Imp's SCCertInit gives it.</summary>
        public const string 用户签名证书 = "MIID5TCCAs2gAwIBAgIKHKC5owAAAAAW+zANBgkqhkiG9w0BAQUFADAmMRcwFQYKCZImiZPyLGQBGRYHZ3RpZ25ldzELMAkGA1UEAxMCQ0EwHhcNMTcwNDE0MDg1MTM2WhcNMzEwNjI0MDAzNDA2WjBXMS0wKwYDVQQKDCTmsZ/oi4/lm73ms7DmlrDngrnova/ku7bmnInpmZDlhazlj7gxEjAQBgNVBAsMCeW8gOWPkemDqDESMBAGA1UEAwwJ6buE5LyK6I65MIGfMA0GCSqGSIb3DQEBAQUAA4GNADCBiQKBgQDo/9oJdf5eelRzNA3lqWymKFRTO2GyoLJ3kUIspz/aYcJfbswBobmkCjPKznQfyYpHDRCWdQqUEzMXU+NU+xciUfpQIBpjEX0RyE3egz939y47eQHD2UB210wDOgmAt0Fxhx0UEsmu0mp0XVur2L4Ahf46CPTxdG6HBGoALVeqpQIDAQABo4IBZjCCAWIwDgYDVR0PAQH/BAQDAgTwMEQGCSqGSIb3DQEJDwQ3MDUwDgYIKoZIhvcNAwICAgCAMA4GCCqGSIb3DQMEAgIAgDAHBgUrDgMCBzAKBggqhkiG9w0DBzAdBgNVHQ4EFgQU14CPL0iguPXLDgmvVEnYeMVpJVEwEwYDVR0lBAwwCgYIKwYBBQUHAwIwHwYDVR0jBBgwFoAUo0fMOdcmZCN/GIxQEHS9TZjrWpswSwYDVR0fBEQwQjBAoD6gPIYbaHR0cDovL2NhL0NlcnRFbnJvbGwvQ0EuY3Jshh1maWxlOi8vXFxDQVxDZXJ0RW5yb2xsXENBLmNybDBoBggrBgEFBQcBAQRcMFowKgYIKwYBBQUHMAKGHmh0dHA6Ly9jYS9DZXJ0RW5yb2xsL0NBX0NBLmNydDAsBggrBgEFBQcwAoYgZmlsZTovL1xcQ0FcQ2VydEVucm9sbFxDQV9DQS5jcnQwDQYJKoZIhvcNAQEFBQADggEBACBmr72H34kaspP2r/mJzHZZg3RuwPfa9X2XhurREoBjTOYehPfMxaOYXGgpDMOVHUcTkLSSyiEEE0Z1DzFHqW5chyoMTgq9zu6H+f6JNeSVu9QBOMZRDxl4dwP/ISylkcgHU4NFj1bNu165cXlUPQO9FKtpsOgAcWlEab1bWovsfPO1pcl4Le9/EWCAtnIWZr99Xh3iGXjX6DWYxSoaNfShuTju+asRPpbNFiFpbDLGC9PtsE6FVVRmSXsgUwnqG1OphUoia4yAUliF1kPs8qwpiSI6KGL2jfeO/DpV9JyJ2wjlnUcxk7uR5emxPBwLJu+Q5LOLd6DHKnuDkOm+H/M=";
    }
}
