# FTP server for the tests and runs of LorviRex's plan upload (frmUploadVRIPlan): pyftpdlib
# (Debian python3-pyftpdlib) on 127.0.0.1, taking any user name and password as they are sent,
# every login in one home folder (e.g. the controller's storage, whose Plans folder gets the plans).
# Usage: /usr/bin/python3 tests/ftp_any_login.py HOME [PORT]   (PORT 0 or none: a free one)
# Prints the port it listens on, then serves until killed.
import sys
from pyftpdlib.authorizers import DummyAuthorizer
from pyftpdlib.handlers import FTPHandler
from pyftpdlib.servers import FTPServer


class AnyLogin(DummyAuthorizer):
    def __init__(self, home):
        DummyAuthorizer.__init__(self)
        self.home = home

    def validate_authentication(self, username, password, handler):
        pass

    def has_user(self, username):
        return True

    def get_home_dir(self, username):
        return self.home

    def has_perm(self, username, perm, path=None):
        return True

    def get_perms(self, username):
        return 'elradfmwMT'

    def get_msg_login(self, username):
        return 'Login successful.'

    def get_msg_quit(self, username):
        return 'Goodbye.'


FTPHandler.authorizer = AnyLogin(sys.argv[1])
server = FTPServer(('127.0.0.1', int(sys.argv[2]) if len(sys.argv) > 2 else 0), FTPHandler)
print(server.address[1], flush=True)
server.serve_forever()
