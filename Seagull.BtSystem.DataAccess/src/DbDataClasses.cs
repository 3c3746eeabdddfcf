namespace Seagull.BtSystem.DataAccess {
}
