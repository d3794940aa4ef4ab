// Stand-in for the Jalronor account service: starts the stand-in on 127.0.0.1 with the port and the
// one account given on the command line, e.g. --port 5080 --email someone@example.test --password secret.
using Stubs.AccountService;

await AccountServiceHost.Build(args).RunAsync();
