#!/bin/sh
# Stand-in for the application's uninstaller, which the updater starts from its working folder:
# it records in uninstall.log that it ran.
echo "uninstall ran" >> uninstall.log
