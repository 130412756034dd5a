// The view models name the message box types as MessageboxService.GenericMessageBoxButton etc.
global using MessageboxService = TaxDeed.WPF.ClientServices.MessageboxService;
