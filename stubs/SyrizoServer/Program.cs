// Stand-in for the company's server (see StubServer.cs).
SyrizoServer.StubServer.Build(args).Run();
