/*
 * Two unrelated pieces of Android-side code sit here. TestMethod builds 100 strings and returns
 * them in one array, in the order the locals are declared. Each string comes from handing four
 * ten-character literal pieces and the index order 0, 1, 2, 3 to Xamarin.InAppBilling's
 * Security.Unify. CompositeLogger implements IUserExperienceLogger by forwarding every event call
 * to one of two loggers supplied at construction. A private flag, false at first, picks the first
 * logger until SwitchToRealLogger is called; from then on every call goes to the second. Calls
 * made before the switch are neither stored nor replayed.
 */
namespace DalleNo.Droid.Billing
{
    /// <summary>
    /// Has no fields or shared state, so its one static method can be called at any time and in any
    /// order, and it builds a fresh result on every call.
    /// </summary>
    public class TestClass
    {
        /// <summary>
        /// Returns a new 100-element array on each call. The first four groups supply 3 + 6 + 4 + 5
        /// = 18 values and the long run supplies 82, so index 0 holds wwwww and index 99 holds
        /// aaaaeh. A caller that depends on a position depends on the order of the return
        /// statement, so inserting or reordering one entry there shifts every later index.
        /// </summary>
        public static string[] TestMethod()
        {
            // Each Unify call gets four pieces and an index array giving the order in which the
            // pieces are used. With the identity order 0, 1, 2, 3 the pieces are taken in the
            // order they are listed. Changing either the piece literals or the index array changes
            // that result.
            var wwwww = Xamarin.InAppBilling.Utilities.Security.Unify(new[] { "q38YmDwmml", "rNZsimmMow", "tnoC7tdiQL", "PibmFlxiu0" }, new[] { 0, 1, 2, 3 });
            var wwwwww = Xamarin.InAppBilling.Utilities.Security.Unify(new[] { "sPIxTx87SY", "272N6gRpPt", "mLQYcoHfue", "eWBEchm7iq" }, new[] { 0, 1, 2, 3 });
            var wwwwwww = Xamarin.InAppBilling.Utilities.Security.Unify(new[] { "zR9jKMoeMI", "vJLNHXtB3g", "pnWsKUah6h", "VHaO2b9bry" }, new[] { 0, 1, 2, 3 });

            // The blank lines split the locals into visual groups of 3, 6, 4 and 5, then a long
            // run. Each group contributes to the output only through its position in the return
            // statement, so the grouping has no effect of its own.
            var aaaa = Xamarin.InAppBilling.Utilities.Security.Unify(new[] { "dAHWkukvoS", "obEZUZoi49", "syC0spjeaC", "IqU7XdmWif" }, new[] { 0, 1, 2, 3 });
            var aaaaf = Xamarin.InAppBilling.Utilities.Security.Unify(new[] { "5bpGNRZCDj", "VWZctHjjrB", "XuChm6tTbY", "pKcvyEsN8D" }, new[] { 0, 1, 2, 3 });
            var aaaag = Xamarin.InAppBilling.Utilities.Security.Unify(new[] { "3STgY8KfMb", "g3TNbj28vi", "CZuTLDeLz5", "E7J7OPX2We" }, new[] { 0, 1, 2, 3 });
            var aaaah = Xamarin.InAppBilling.Utilities.Security.Unify(new[] { "lwCaIf6gqC", "S4vMslqja1", "RMC2ewo4Uh", "a9KrRBD4rx" }, new[] { 0, 1, 2, 3 });
            var aaaai = Xamarin.InAppBilling.Utilities.Security.Unify(new[] { "r1JPUMkRxN", "9eFTFJ1HKe", "bfMtTRfFyx", "90EEo0EU8K" }, new[] { 0, 1, 2, 3 });
            var aaaaj = Xamarin.InAppBilling.Utilities.Security.Unify(new[] { "lfmBGKfE0L", "akPmWyCNf1", "zKFhB3nbNa", "XTFH2lS7st" }, new[] { 0, 1, 2, 3 });

            // bbbbbb through bbbbbm are the third group and land at indices 9 to 12. Like every
            // other local, each one is listed once in the returned array.
            var bbbbbb = Xamarin.InAppBilling.Utilities.Security.Unify(new[] { "SSnwmJoNqo", "fRrJy92hsI", "lx9ImJ1UK1", "3ydEvlgFKy" }, new[] { 0, 1, 2, 3 });
            var bbbbbk = Xamarin.InAppBilling.Utilities.Security.Unify(new[] { "io8cLRcSbS", "kx5T5pA5th", "VapUgFYDa9", "M3zoMEnxxw" }, new[] { 0, 1, 2, 3 });
            var bbbbbl = Xamarin.InAppBilling.Utilities.Security.Unify(new[] { "b7agHw8h7h", "D0TeuE2wbg", "X3UMz6qYh0", "Rfbs7N0fsA" }, new[] { 0, 1, 2, 3 });
            var bbbbbm = Xamarin.InAppBilling.Utilities.Security.Unify(new[] { "0yrZP0CY3y", "JToVHgFcEp", "S9EMbkh0yN", "jNZ8jeqehI" }, new[] { 0, 1, 2, 3 });

            // aaba through aabbe are the fifth group and take indices 13 to 17. That makes aabbe
            // the last of the 18 values that precede the long run.
            var aaba = Xamarin.InAppBilling.Utilities.Security.Unify(new[] { "6GDCZDvc7W", "LCS8h2NJ1G", "3iL0F7O7u9", "kXflgYEXLf" }, new[] { 0, 1, 2, 3 });
            var aabb = Xamarin.InAppBilling.Utilities.Security.Unify(new[] { "9qObGqcpWL", "tkWs7zgDP1", "MRQeeHvPlE", "hCKJbOZQYk" }, new[] { 0, 1, 2, 3 });
            var aabbc = Xamarin.InAppBilling.Utilities.Security.Unify(new[] { "X3K3kkzfCC", "E395t3dgtI", "hcHYUK4YDL", "mPzImTUhWr" }, new[] { 0, 1, 2, 3 });
            var aabbd = Xamarin.InAppBilling.Utilities.Security.Unify(new[] { "LS4ia51p7D", "JWTAPnwuy1", "1PgyIPdbFv", "3mNJW4s79k" }, new[] { 0, 1, 2, 3 });
            var aabbe = Xamarin.InAppBilling.Utilities.Security.Unify(new[] { "i0fQJHdOAd", "6ScPx7TSUP", "qEPiiCwAr2", "fcgxAF6WXl" }, new[] { 0, 1, 2, 3 });

            // The return statement lists this run ten names per row. Row k therefore covers
            // indices 18 + 10(k - 1) through 27 + 10(k - 1); for example, the first row, aaaabc to
            // aaaabl, fills indices 18 to 27, and the ninth row holds only aaaaeg and aaaaeh.
            var aaaabc = Xamarin.InAppBilling.Utilities.Security.Unify(new[] { "LoUz2ENli0", "S6O2D18PU0", "qjcWqkg6LH", "UR92XT47K2" }, new[] { 0, 1, 2, 3 });
            var aaaabd = Xamarin.InAppBilling.Utilities.Security.Unify(new[] { "OWoQWHn85T", "hUIktop8so", "qHuueL0QIp", "wnojxMa0ml" }, new[] { 0, 1, 2, 3 });
            var aaaabe = Xamarin.InAppBilling.Utilities.Security.Unify(new[] { "BK51mOb9Gd", "oitGHuoR3h", "GmPGK6aMQa", "h17PW68B9N" }, new[] { 0, 1, 2, 3 });
            var aaaabf = Xamarin.InAppBilling.Utilities.Security.Unify(new[] { "rDOyTLvMSJ", "ffYebvuxwW", "v00Dh68fuW", "0Y3PaciLH5" }, new[] { 0, 1, 2, 3 });
            var aaaabg = Xamarin.InAppBilling.Utilities.Security.Unify(new[] { "LAqHCeZljM", "qcXVwgQWIj", "7LYGNTLvAH", "jrN0RcNbDW" }, new[] { 0, 1, 2, 3 });
            var aaaabh = Xamarin.InAppBilling.Utilities.Security.Unify(new[] { "XLtgZfn3Tp", "S3onlo5yiT", "Lps7gF4nsX", "4hlGjrMMg1" }, new[] { 0, 1, 2, 3 });
            var aaaabi = Xamarin.InAppBilling.Utilities.Security.Unify(new[] { "kxqjLHt1Ix", "eMh2QzAUWq", "EWX0Mqzlcg", "9EtG2EHEMJ" }, new[] { 0, 1, 2, 3 });
            var aaaabj = Xamarin.InAppBilling.Utilities.Security.Unify(new[] { "D8xHCq7aJT", "B6los3IZAw", "RJNL75vneE", "fdMOrvs5jX" }, new[] { 0, 1, 2, 3 });
            var aaaabk = Xamarin.InAppBilling.Utilities.Security.Unify(new[] { "UuIN27FSIR", "MQXInBHtbV", "oDgXb51iAu", "1lM5NvMhwh" }, new[] { 0, 1, 2, 3 });
            var aaaabl = Xamarin.InAppBilling.Utilities.Security.Unify(new[] { "ZtqbctLqfO", "TRRMq789oj", "xSGh3quDHa", "8pSIgErZSn" }, new[] { 0, 1, 2, 3 });
            var aaaabm = Xamarin.InAppBilling.Utilities.Security.Unify(new[] { "IdSDIfSzug", "secm0bFnB5", "0g7VmBoQDy", "HspyYKpbzh" }, new[] { 0, 1, 2, 3 });
            var aaaabn = Xamarin.InAppBilling.Utilities.Security.Unify(new[] { "HIuNkVgjJP", "rU054mPkVy", "KexDIbaIh4", "PXoVBjaRiH" }, new[] { 0, 1, 2, 3 });
            var aaaabo = Xamarin.InAppBilling.Utilities.Security.Unify(new[] { "B8jxku4Q12", "eyLxpPEHOm", "I5bLNLX3P8", "W3luFNFfpj" }, new[] { 0, 1, 2, 3 });
            var aaaabp = Xamarin.InAppBilling.Utilities.Security.Unify(new[] { "LhqmfdUYio", "gTBsdaN3u1", "fPdDljSSHv", "74NwmP7y3o" }, new[] { 0, 1, 2, 3 });
            var aaaabq = Xamarin.InAppBilling.Utilities.Security.Unify(new[] { "c5swIQ6FhS", "cJFwOmzVP5", "MwF011Q3yD", "rmUgemImuA" }, new[] { 0, 1, 2, 3 });
            var aaaabr = Xamarin.InAppBilling.Utilities.Security.Unify(new[] { "VHcD9j3k6V", "orBMmiiLaI", "bSiMmxm4Lm", "IxkJpnza5x" }, new[] { 0, 1, 2, 3 });
            var aaaabs = Xamarin.InAppBilling.Utilities.Security.Unify(new[] { "uaKdSvi4zT", "JcaqpSXTZc", "DKDWHdSKcp", "3YXlUaPUVK" }, new[] { 0, 1, 2, 3 });
            var aaaabt = Xamarin.InAppBilling.Utilities.Security.Unify(new[] { "elkdcZylV1", "HVMw6BLq2W", "3IpzArDMTI", "vB5VzWq13i" }, new[] { 0, 1, 2, 3 });
            var aaaabu = Xamarin.InAppBilling.Utilities.Security.Unify(new[] { "FqeTgnvlw2", "1911xKtB0y", "9zwW1kFw8q", "Fp5QNCkxUe" }, new[] { 0, 1, 2, 3 });
            var aaaabv = Xamarin.InAppBilling.Utilities.Security.Unify(new[] { "DfA5DpSrq4", "hBHjUs4VSl", "2g9OBnEtu1", "lfsjPzFjsW" }, new[] { 0, 1, 2, 3 });
            var aaaabw = Xamarin.InAppBilling.Utilities.Security.Unify(new[] { "pBSmMDIavi", "24lcBK8QW7", "301mNJuMOX", "WBR3LxKque" }, new[] { 0, 1, 2, 3 });
            var aaaabx = Xamarin.InAppBilling.Utilities.Security.Unify(new[] { "7kcxiBeQsS", "B8d9khI1Cn", "fOdugbJzqv", "BKW1x8VgAP" }, new[] { 0, 1, 2, 3 });
            var aaaaby = Xamarin.InAppBilling.Utilities.Security.Unify(new[] { "pTvaGlrNc7", "ffWWO2YSnh", "Gu9OCCuA7g", "4KxmuRxa1k" }, new[] { 0, 1, 2, 3 });
            var aaaabz = Xamarin.InAppBilling.Utilities.Security.Unify(new[] { "3cmfUOAk8f", "JtObIUqt8L", "bXE4ocg6JI", "j685AUvfgO" }, new[] { 0, 1, 2, 3 });
            // aaaacb and aaaacc take indices 42 and 43, directly after aaaabz at 41.
            var aaaacb = Xamarin.InAppBilling.Utilities.Security.Unify(new[] { "kOQhl06m9e", "THYftYYT2g", "nlXiv4Fdu5", "fgsKRuSmAq" }, new[] { 0, 1, 2, 3 });
            var aaaacc = Xamarin.InAppBilling.Utilities.Security.Unify(new[] { "TxehIXrH3P", "Bj7HvisTvB", "FJZmGkc6x1", "QjFNTr7a1Q" }, new[] { 0, 1, 2, 3 });

            // The blank line above splits nothing in the result: aaaacc at index 43 and aaaacd at
            // index 44 sit next to each other in the returned array.
            var aaaacd = Xamarin.InAppBilling.Utilities.Security.Unify(new[] { "WmXvFpzffZ", "r1vjhGIoE9", "rkEJK98CwH", "8Td8AbfyF8" }, new[] { 0, 1, 2, 3 });
            var aaaace = Xamarin.InAppBilling.Utilities.Security.Unify(new[] { "aEgCrUTRkg", "7R4rn9Wawx", "zc8LCYV4Kr", "weuVep7Eyo" }, new[] { 0, 1, 2, 3 });
            var aaaacf = Xamarin.InAppBilling.Utilities.Security.Unify(new[] { "IjhzZYGGbN", "u48SxviMs1", "eveo5Sdusv", "nWinDUQebI" }, new[] { 0, 1, 2, 3 });
            var aaaacg = Xamarin.InAppBilling.Utilities.Security.Unify(new[] { "5FtWdNCq8H", "iDf6Uqk0cB", "SKiXfKLcAE", "wp4mxoN57H" }, new[] { 0, 1, 2, 3 });
            var aaaach = Xamarin.InAppBilling.Utilities.Security.Unify(new[] { "Dk9osXBt4r", "h5BWOb18lB", "nfkldBJ1hl", "8nVVh1tY5x" }, new[] { 0, 1, 2, 3 });
            var aaaaci = Xamarin.InAppBilling.Utilities.Security.Unify(new[] { "A87qeVd6sa", "0WT6l77nij", "2WKi5mJYAc", "6bfzDR8XHf" }, new[] { 0, 1, 2, 3 });
            var aaaacj = Xamarin.InAppBilling.Utilities.Security.Unify(new[] { "b8uOvLjV8J", "I1wBP6LTW1", "QtXLh2Zhqh", "OTTFjeh36T" }, new[] { 0, 1, 2, 3 });
            var aaaack = Xamarin.InAppBilling.Utilities.Security.Unify(new[] { "5vm8vm6cm6", "DTeKWpAdiX", "t3GHjLKBIn", "5WGy2TaUqe" }, new[] { 0, 1, 2, 3 });
            var aaaacl = Xamarin.InAppBilling.Utilities.Security.Unify(new[] { "NJTGq7AZJ2", "Y4DnzOqozo", "ZXXyMpIju7", "S58dbCXptV" }, new[] { 0, 1, 2, 3 });
            var aaaacm = Xamarin.InAppBilling.Utilities.Security.Unify(new[] { "oykR8FiTji", "XKfkH5ptfO", "sLcA7hLFhl", "OFH4Agqywt" }, new[] { 0, 1, 2, 3 });
            var aaaacn = Xamarin.InAppBilling.Utilities.Security.Unify(new[] { "8e9ezwQShD", "6JRLVBnfbG", "MDlsKkaxOY", "dqjuNybbp1" }, new[] { 0, 1, 2, 3 });
            var aaaaco = Xamarin.InAppBilling.Utilities.Security.Unify(new[] { "XDe5TJ2Quv", "PyPfYBPzOw", "oa5ECd7JUU", "dEfEWHqGNv" }, new[] { 0, 1, 2, 3 });
            var aaaacp = Xamarin.InAppBilling.Utilities.Security.Unify(new[] { "a8q2mx9zNc", "zy6VS6l010", "KNAoBkO7SR", "auyjo6qyjq" }, new[] { 0, 1, 2, 3 });
            var aaaacq = Xamarin.InAppBilling.Utilities.Security.Unify(new[] { "IQBBCEBZfe", "2hxuweomIJ", "0KVNskn6sD", "XMQwty8VZj" }, new[] { 0, 1, 2, 3 });
            var aaaacr = Xamarin.InAppBilling.Utilities.Security.Unify(new[] { "O1tU03TTX7", "bCqY4WVjdN", "wSyNA6TTDb", "607OIVcH4R" }, new[] { 0, 1, 2, 3 });
            var aaaacs = Xamarin.InAppBilling.Utilities.Security.Unify(new[] { "2dV41HOOww", "OopI3qjt1d", "5AmjCmr81R", "yHDSib2lYh" }, new[] { 0, 1, 2, 3 });
            var aaaact = Xamarin.InAppBilling.Utilities.Security.Unify(new[] { "VggA3tbfGP", "EUFG5qEwh6", "0zFuRpWLK0", "dt1XJwNZjM" }, new[] { 0, 1, 2, 3 });
            var aaaacu = Xamarin.InAppBilling.Utilities.Security.Unify(new[] { "PnqCMgFCRe", "o1to8XWTTw", "nuC9yZlfgM", "nrRcKNetZP" }, new[] { 0, 1, 2, 3 });
            var aaaacv = Xamarin.InAppBilling.Utilities.Security.Unify(new[] { "CZjcGgdP2J", "hhiAtbV4ck", "GhjBuMEIgU", "aDRRgaZFB8" }, new[] { 0, 1, 2, 3 });
            var aaaacw = Xamarin.InAppBilling.Utilities.Security.Unify(new[] { "zBHuH0Gh8G", "CMqicyQIw0", "H2APRaHnFF", "VpRAAgSvSE" }, new[] { 0, 1, 2, 3 });
            var aaaacx = Xamarin.InAppBilling.Utilities.Security.Unify(new[] { "1aG3vZMobP", "319IjnL0lY", "OimnT1tjNM", "OQDwfrkDu1" }, new[] { 0, 1, 2, 3 });
            var aaaacy = Xamarin.InAppBilling.Utilities.Security.Unify(new[] { "xbrXt8FQjt", "Iif4PtsFKN", "Q7oUBNmvzT", "2glFxp8iOB" }, new[] { 0, 1, 2, 3 });
            var aaaacz = Xamarin.InAppBilling.Utilities.Security.Unify(new[] { "1XQ4JGDlS5", "ozOR5vToCi", "dly08kDpXl", "kspWHm3TKc" }, new[] { 0, 1, 2, 3 });
            // aaaada lands at index 67, after aaaacz at 66. The locals from here to aaaadz fill
            // indices 67 to 92.
            var aaaada = Xamarin.InAppBilling.Utilities.Security.Unify(new[] { "cgDeAk63xo", "dk82dniRn5", "7VRvM1aXGq", "QsMqKkrpnn" }, new[] { 0, 1, 2, 3 });
            var aaaadb = Xamarin.InAppBilling.Utilities.Security.Unify(new[] { "uACdeOokpP", "6mQQGvCN2n", "qjsc6E56bx", "hQgz8BvlqX" }, new[] { 0, 1, 2, 3 });
            var aaaadc = Xamarin.InAppBilling.Utilities.Security.Unify(new[] { "jtdn6iJiFh", "Pb0z2UoJhT", "331rbX9sLD", "0mYHklCXOs" }, new[] { 0, 1, 2, 3 });
            var aaaadd = Xamarin.InAppBilling.Utilities.Security.Unify(new[] { "HW0p77Cnpg", "gPIITeaGA4", "3bxSOhWblf", "EJQptykGvM" }, new[] { 0, 1, 2, 3 });
            var aaaade = Xamarin.InAppBilling.Utilities.Security.Unify(new[] { "1ydALSwoLE", "Ou9gk3oLLk", "dPo7Xickx7", "Li7EL76c0W" }, new[] { 0, 1, 2, 3 });
            var aaaadf = Xamarin.InAppBilling.Utilities.Security.Unify(new[] { "CdOjicyaOS", "5FfnMSvDAI", "VxE8YrpmJX", "VvU8dPVpVz" }, new[] { 0, 1, 2, 3 });
            var aaaadg = Xamarin.InAppBilling.Utilities.Security.Unify(new[] { "J7YeUJ1jzz", "5d23z0zEJi", "2rE26gPtmy", "PHKZpBNwdN" }, new[] { 0, 1, 2, 3 });
            var aaaadh = Xamarin.InAppBilling.Utilities.Security.Unify(new[] { "dJfUOrzFhE", "Lt7nyXRRyw", "Fs8yb0vOVO", "aStVB4lTKV" }, new[] { 0, 1, 2, 3 });
            var aaaadi = Xamarin.InAppBilling.Utilities.Security.Unify(new[] { "JraQDAiUj5", "toFny973uN", "KOmuTECLqy", "yRCPDULoMZ" }, new[] { 0, 1, 2, 3 });
            var aaaadj = Xamarin.InAppBilling.Utilities.Security.Unify(new[] { "surVAtEDpN", "KjnCPSNI3h", "lqL7gzHyEk", "ymn7jqjJTn" }, new[] { 0, 1, 2, 3 });
            var aaaadk = Xamarin.InAppBilling.Utilities.Security.Unify(new[] { "nmI4rIQDSw", "b9U3q5fs2H", "yw9OsHW4tj", "ZXH64Qyxpw" }, new[] { 0, 1, 2, 3 });
            var aaaadl = Xamarin.InAppBilling.Utilities.Security.Unify(new[] { "RRFpw4dHH8", "B9o3QPmFRK", "YnUHIT24rF", "hFTxPDtZ0C" }, new[] { 0, 1, 2, 3 });
            var aaaadm = Xamarin.InAppBilling.Utilities.Security.Unify(new[] { "eqfXY6zUZR", "VNAdfEiVTB", "pCr4jHkZ1m", "MQDBzsLmqy" }, new[] { 0, 1, 2, 3 });
            var aaaadn = Xamarin.InAppBilling.Utilities.Security.Unify(new[] { "bQNNYCyc8i", "mYQwzDeV4u", "iv8XJnHwiI", "fDXlmoY7wr" }, new[] { 0, 1, 2, 3 });
            var aaaado = Xamarin.InAppBilling.Utilities.Security.Unify(new[] { "rcfRn9Hrg5", "c9IYzW1ngC", "19NT0KqHhh", "yJxTMC3Wao" }, new[] { 0, 1, 2, 3 });
            var aaaadp = Xamarin.InAppBilling.Utilities.Security.Unify(new[] { "ukzI1G5Ikp", "LNt6cFFRGs", "OcwQzXh5ly", "esnoRWtWEl" }, new[] { 0, 1, 2, 3 });
            var aaaadq = Xamarin.InAppBilling.Utilities.Security.Unify(new[] { "Goj3ebiUTD", "YLkvUINapd", "H0PfXd00Pl", "8kfXSlHw7J" }, new[] { 0, 1, 2, 3 });
            var aaaadr = Xamarin.InAppBilling.Utilities.Security.Unify(new[] { "bylbyySZeH", "H6rDycFyaX", "yaKgj11Jhe", "ZvJv4vj7eW" }, new[] { 0, 1, 2, 3 });
            var aaaads = Xamarin.InAppBilling.Utilities.Security.Unify(new[] { "Fpd6ljtyuG", "oqo2thZj3s", "SUQZGHnra7", "fOU5FFUhQR" }, new[] { 0, 1, 2, 3 });
            var aaaadt = Xamarin.InAppBilling.Utilities.Security.Unify(new[] { "ape9k7iC4b", "Nu5JV9BqqI", "zNb8OAtwVG", "TeQItXlvPB" }, new[] { 0, 1, 2, 3 });
            var aaaadu = Xamarin.InAppBilling.Utilities.Security.Unify(new[] { "dAgOoFfTsW", "3XHPmz7OxE", "BgrIEkvhgf", "4RoefkBl4O" }, new[] { 0, 1, 2, 3 });
            var aaaadv = Xamarin.InAppBilling.Utilities.Security.Unify(new[] { "8OWFXdSoPr", "vvi0h5WJje", "BmYsKbL0Ij", "cASSrhpAG3" }, new[] { 0, 1, 2, 3 });
            var aaaadw = Xamarin.InAppBilling.Utilities.Security.Unify(new[] { "xG5uIY5H5g", "UL84Bzy3je", "wxqgaSSqI8", "RYwx5S1Y7x" }, new[] { 0, 1, 2, 3 });
            var aaaadx = Xamarin.InAppBilling.Utilities.Security.Unify(new[] { "WRyTso4KLt", "jOofGBOGVB", "BtqbcoQE8I", "L8mus7JXmu" }, new[] { 0, 1, 2, 3 });
            var aaaady = Xamarin.InAppBilling.Utilities.Security.Unify(new[] { "5vhBeFCjFT", "gcCejkE2OE", "xSV5Oy1shm", "90wcVVUQb0" }, new[] { 0, 1, 2, 3 });
            var aaaadz = Xamarin.InAppBilling.Utilities.Security.Unify(new[] { "36TVc8KBAE", "UUZWzQk8Rp", "uNCpQa7Kgh", "Lbixf3lc5H" }, new[] { 0, 1, 2, 3 });
            // aaaaeb through aaaaeh are the last seven locals and fill indices 93 to 99, so aaaaeh
            // is always the final element.
            var aaaaeb = Xamarin.InAppBilling.Utilities.Security.Unify(new[] { "AZ2pEOCfgu", "V8Rbn1BsNQ", "JI6T7uPwi1", "hDP1sf4oek" }, new[] { 0, 1, 2, 3 });
            var aaaaec = Xamarin.InAppBilling.Utilities.Security.Unify(new[] { "NzRIvUmOsH", "LA2BhG1LUO", "n6LOyyk2hf", "fTHxwXVTwY" }, new[] { 0, 1, 2, 3 });
            var aaaaed = Xamarin.InAppBilling.Utilities.Security.Unify(new[] { "cCTJrsd4wo", "k4UTUwwYBX", "j5Z0htL2De", "FqX39VDFJh" }, new[] { 0, 1, 2, 3 });
            var aaaaee = Xamarin.InAppBilling.Utilities.Security.Unify(new[] { "a2js5XtzKq", "vmLR62s9XM", "SAXzoWaID9", "qH3Vv9XBKc" }, new[] { 0, 1, 2, 3 });
            var aaaaef = Xamarin.InAppBilling.Utilities.Security.Unify(new[] { "6d11dJBXee", "kOBEgbW3mk", "CVKzu9Jwnj", "h5U9PxlGiy" }, new[] { 0, 1, 2, 3 });
            var aaaaeg = Xamarin.InAppBilling.Utilities.Security.Unify(new[] { "CiX2Amy4Cw", "IgVZC65MKG", "ZzndwMVDWM", "Io9KgAF2zI" }, new[] { 0, 1, 2, 3 });
            var aaaaeh = Xamarin.InAppBilling.Utilities.Security.Unify(new[] { "FPy28LIyzX", "KvR9aDXzje", "0DAKSvNmuE", "2OfM2fcQOi" }, new[] { 0, 1, 2, 3 });
            // This initializer fixes both the length (100) and the order of the result. A local
            // declared above but not listed here is left out of the output, and a name listed
            // twice appears twice.
            return new[]
            {
                wwwww, wwwwww, wwwwwww,

                aaaa, aaaaf, aaaag, aaaah, aaaai, aaaaj,

                bbbbbb, bbbbbk, bbbbbl, bbbbbm,

                aaba, aabb, aabbc, aabbd, aabbe,

                aaaabc, aaaabd, aaaabe, aaaabf, aaaabg, aaaabh, aaaabi, aaaabj, aaaabk, aaaabl, 
                aaaabm, aaaabn, aaaabo, aaaabp, aaaabq, aaaabr, aaaabs, aaaabt, aaaabu, aaaabv, 
                aaaabw, aaaabx, aaaaby, aaaabz, aaaacb, aaaacc, aaaacd, aaaace, aaaacf, aaaacg, 
                aaaach, aaaaci, aaaacj, aaaack, aaaacl, aaaacm, aaaacn, aaaaco, aaaacp, aaaacq, 
                aaaacr, aaaacs, aaaact, aaaacu, aaaacv, aaaacw, aaaacx, aaaacy, aaaacz, aaaada, 
                aaaadb, aaaadc, aaaadd, aaaade, aaaadf, aaaadg, aaaadh, aaaadi, aaaadj, aaaadk, 
                aaaadl, aaaadm, aaaadn, aaaado, aaaadp, aaaadq, aaaadr, aaaads, aaaadt, aaaadu, 
                aaaadv, aaaadw, aaaadx, aaaady, aaaadz, aaaaeb, aaaaec, aaaaed, aaaaee, aaaaef, 
                aaaaeg, aaaaeh
            };


        }
    }
}
namespace DalleNo.Droid.AppEvents
{
    using DalleNo.ViewModel;

    /// <summary>
    /// Stands in wherever an IUserExperienceLogger is expected and decides on each call which of
    /// its two inner loggers gets the event. Callers can keep one reference while the destination
    /// changes once SwitchToRealLogger runs.
    /// </summary>
    internal class CompositeLogger : IUserExperienceLogger
    {
        /// <summary>
        /// Receives every event while useRealLogger is false, that is, from construction until
        /// SwitchToRealLogger is first called.
        /// </summary>
        private readonly IUserExperienceLogger nullLogger;
        /// <summary>
        /// Receives every event after SwitchToRealLogger. It is passed in at construction, so it
        /// must already exist when the composite is built, even though it gets nothing until the
        /// switch.
        /// </summary>
        private readonly IUserExperienceLogger realLogger;

        /// <summary>
        /// Neither argument is checked. A null logger is stored as given and only surfaces as a
        /// NullReferenceException when a forwarded call reaches it while it is the selected one.
        /// </summary>
        public CompositeLogger(IUserExperienceLogger nullLogger, IUserExperienceLogger realLogger)
        {
            this.nullLogger = nullLogger;
            this.realLogger = realLogger;
        }

        /// <summary>
        /// Defaults to false, so a new instance routes everything to nullLogger. SwitchToRealLogger
        /// is the only writer, and nothing in the class sets it back to false.
        /// </summary>
        private bool useRealLogger;

        /// <summary>
        /// Evaluated afresh on every forwarded call rather than cached. The switch therefore takes
        /// effect from the very next event, including events raised through references obtained
        /// before the switch.
        /// </summary>
        private IUserExperienceLogger logger
        {
            get { return useRealLogger ? realLogger : nullLogger; }
        }

        /// <summary>
        /// Works in one direction only, and calling it again just leaves the flag true. Events sent
        /// before the first call went to nullLogger, and realLogger never sees them.
        /// </summary>
        public void SwitchToRealLogger()
        {
            this.useRealLogger = true;
        }

        /// <summary>
        /// Each event method below reads the logger property once, passes its arguments through
        /// unchanged and returns nothing. No event is filtered, counted, reordered or buffered
        /// here.
        /// </summary>
        public void PremiumAppOpened()
        {
            this.logger.PremiumAppOpened();
        }

        /// <summary>
        /// Latitude and longitude arrive as strings and are forwarded without parsing or
        /// validation. Their format is whatever the caller and the selected inner logger agree on.
        /// </summary>
        public void PointMeteogramDisplayed(string latitude, string longitude)
        {
            this.logger.PointMeteogramDisplayed(latitude, longitude);
        }

        /// <summary>
        /// The same array reference is handed on rather than a copy. An inner logger that keeps it
        /// will therefore see any later changes the caller makes to latlngs.
        /// </summary>
        public void TrackMeteogramDisplayed(string[] latlngs)
        {
            this.logger.TrackMeteogramDisplayed(latlngs);
        }

        /// <summary>
        /// Argument order is preserved, with from first and to second, the same as in
        /// TrackModeChanged and SpeedChanged below.
        /// </summary>
        public void LanguageChanged(string from, string to)
        {
            this.logger.LanguageChanged(from, to);
        }

        /// <summary>
        /// The search text is forwarded exactly as given, including null or empty strings, with no
        /// trimming.
        /// </summary>
        public void SearchedFor(string text)
        {
            this.logger.SearchedFor(text);
        }

        /// <summary>
        /// TrackSaved and its cancellation counterpart, SaveTrackCanceled, are separate members.
        /// Each is routed on its own, but both go to whichever logger is selected at the time of
        /// the call.
        /// </summary>
        public void TrackSaved()
        {
            this.logger.TrackSaved();
        }

        public void SavedTrackOpened()
        {
            this.logger.SavedTrackOpened();
        }

        public void MeteogramShared()
        {
            this.logger.MeteogramShared();
        }

        public void TrackAddedToWidget()
        {
            this.logger.TrackAddedToWidget();
        }

        public void MeteogramDetailsDisplayed()
        {
            this.logger.MeteogramDetailsDisplayed();
        }

        public void SubscriptionViewOpened()
        {
            this.logger.SubscriptionViewOpened();
        }

        public void SubscriptionOptionSelected()
        {
            this.logger.SubscriptionOptionSelected();
        }

        /// <summary>
        /// Purchase events go through the same switch as every other event. A purchase reported
        /// before SwitchToRealLogger therefore reaches only nullLogger.
        /// </summary>
        public void PurchaseMade()
        {
            this.logger.PurchaseMade();
        }

        public void PurchaseCanceled()
        {
            this.logger.PurchaseCanceled();
        }

        public void TrackModeChanged(string @from, string to)
        {
            this.logger.TrackModeChanged(from, to);
        }

        /// <summary>
        /// Works like TrackModeChanged. The two strings are not compared, so a change to the same
        /// value is still reported.
        /// </summary>
        public void SpeedChanged(string @from, string to)
        {
            this.logger.SpeedChanged(from, to);
        }

        public void InstructionDisplayed()
        {
            this.logger.InstructionDisplayed();
        }

        public void UserLocationUsed()
        {
            this.logger.UserLocationUsed();
        }

        public void MeteogramRefreshed()
        {
            this.logger.MeteogramRefreshed();
        }

        public void MeteogramReversed()
        {
            this.logger.MeteogramReversed();
        }

        /// <summary>
        /// The cancellation events from here on carry no arguments. They follow the same rule: one
        /// read of the logger property, then one forwarded call.
        /// </summary>
        public void PointMeteogramDisplayCanceled()
        {
            this.logger.PointMeteogramDisplayCanceled();
        }

        public void TrackMeteogramDisplayCanceled()
        {
            this.logger.TrackMeteogramDisplayCanceled();
        }

        public void SaveTrackCanceled()
        {
            this.logger.SaveTrackCanceled();
        }

        public void AddToWidgetCanceled()
        {
            this.logger.AddToWidgetCanceled();
        }

        public void ShareCanceled()
        {
            this.logger.ShareCanceled();
        }

        /// <summary>
        /// Widget lifecycle events are forwarded like the rest. The composite keeps no count of
        /// widgets added or deleted, so matching WidgetAddedToScreen with WidgetDeletedFromScreen
        /// is up to the inner logger.
        /// </summary>
        public void WidgetAddedToScreen()
        {
            this.logger.WidgetAddedToScreen();
        }

        public void AppOpenedFromWidget()
        {
            this.logger.AppOpenedFromWidget();
        }

        public void TrackOpenedFromWidget()
        {
            this.logger.TrackOpenedFromWidget();
        }

        public void PointOpenedFromWidget()
        {
            this.logger.PointOpenedFromWidget();
        }

        public void PointAddedToWidget()
        {
            this.logger.PointAddedToWidget();
        }

        public void WidgetDeletedFromScreen()
        {
            this.logger.WidgetDeletedFromScreen();
        }

        public void TrackDeleted()
        {
            this.logger.TrackDeleted();
        }

        /// <summary>
        /// The last forwarded event. Because the class implements IUserExperienceLogger directly,
        /// any new member on that interface needs a matching pass-through here, or the class stops
        /// compiling.
        /// </summary>
        public void TrackDeletionCanceled()
        {
            this.logger.TrackDeletionCanceled();
        }
    }
}
